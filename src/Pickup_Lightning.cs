using UnityEngine;

public class Pickup_Lightning : CEPickup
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
			
			// This type's counter is FlashPickupsCollected. It is incremented in place before the
			// achievement check.
			AchievementsManager.CheckForAchievement("FlashPickupsCollected", CritterEscape.FlashPickupsCollected+=1);
			AchievementsManager.CheckForAchievement("TotalPickupsCollected", CritterEscape.TotalPickupsCollected+=1);
			
			player.ActivateLightning();
			//Destroy the pickup (we do this after Player.ActivateLightning() in order to allow any time-based initialization to occur)
			Destroy(this.gameObject);
		}
	}

	public override void OnInitialized()
	{
		base.OnInitialized();
		// Every power-up raises TotalPickups once on initialization.
		CritterEscape.TotalPickups++;
	}
}
