using UnityEngine;

public class Pickup_Gaseous : CEPickup
{
	
	

	// OnActivate is called when the player collides with the pickup
	public override void OnActivate(GameObject source)
	{
		base.OnActivate(source);
		CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
		if (player != null)
		{
			//Give power to player
			CritterEscape.PickupsCollected++;
			
			// The += updates the stored counter before the call, so the achievement check sees the
			// new total.
			AchievementsManager.CheckForAchievement("GaseousPickupsCollected", CritterEscape.GaseousPickupsCollected+=1);
			AchievementsManager.CheckForAchievement("TotalPickupsCollected", CritterEscape.TotalPickupsCollected+=1);
			
			player.ActivateGaseous();
			//Destroy the pickup (we do this after Player.ActivateGaseous() in order to allow any time-based initialization to occur)
			Destroy(this.gameObject);
		}
	}

	public override void OnInitialized()
	{
		base.OnInitialized();
		// TotalPickups counts every power-up initialized in the level.
		CritterEscape.TotalPickups++;
	}
}
