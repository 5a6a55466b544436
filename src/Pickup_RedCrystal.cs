/*
 * A crystal that gives the player the crystal power. Prologue crystals are counted up in
 * OnInitialized and down on pickup, and the last one completes the prologue level, while other
 * crystals update achievement counters.
 */
using UnityEngine;

public class Pickup_RedCrystal : CEPickup
{
	public bool isPrologueCrystal;

	// OnActivate is called when the player collides with the pickup
	public override void OnActivate(GameObject source)
	{
		base.OnActivate(source);
		CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
		if (player != null)
		{
			//Give power to player
			CritterEscape.PickupsCollected++;
			player.ActivateCrystalPower();
			
			if(isPrologueCrystal)
			{
				PrologueHUD.DisableActiveTooltip();
				CritterEscape.PrologueTacos--;
				// Zero means every prologue crystal counted at initialization has been taken.
				if(CritterEscape.PrologueTacos == 0)
				{
					CritterEscape.PrologueLevelCompleted();
					Destroy(this.gameObject);
				}
				else
				{
					Destroy(this.gameObject);
				}
			}
			else
			{
				AchievementsManager.CheckForAchievement("RampagePickupsCollected", CritterEscape.RampagePickupsCollected+=1);
				AchievementsManager.CheckForAchievement("TotalPickupsCollected", CritterEscape.TotalPickupsCollected+=1);
				Destroy(this.gameObject);
			}
		}
	}

	public override void OnInitialized()
	{
		base.OnInitialized();
		CritterEscape.TotalPickups++;
		if(isPrologueCrystal)
		{
			CritterEscape.PrologueTacos++;
		}
	}
}
