using UnityEngine;

public class Pickup_Ghost : CEPickup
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
			
			// Each counter is incremented before being passed, so the check receives the new
			// value.
			AchievementsManager.CheckForAchievement("GhostPickupsCollected", CritterEscape.GhostPickupsCollected+=1);
			AchievementsManager.CheckForAchievement("TotalPickupsCollected", CritterEscape.TotalPickupsCollected+=1);
			
			player.ActivateGhost();
			//Destroy the pickup (we do this after Player.ActivateGhost() in order to allow any time-based initialization to occur)
			Destroy(this.gameObject);
		}
	}

	public override void OnInitialized()
	{
		base.OnInitialized();
		// This adds to the same TotalPickups count as the other power-ups.
		CritterEscape.TotalPickups++;
	}
}
