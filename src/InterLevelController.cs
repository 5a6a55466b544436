/*
 * Runs the scene shown between levels. Start picks the pre-level, post-bonus or post-level setup
 * from flags, then clears those flags and registers itself with CritterEscape.
 */
using System.Collections;
using UnityEngine;

public class InterLevelController : MonoBehaviour
{
    public AudioClip ChallengeComplete;
	public AudioClip LevelComplete;
	public AudioClip NewItem;
	public AudioClip sRetry;
	public AudioClip sNext;
	public AudioClip sMain;

	private void Start()
    {
		CritterEscape.DisplayMenu("NONE");

		// The pre-level check comes first, so it wins when both flags are set. Clearing the flags
		// afterwards makes the post-level setup the default for the next load.
		if (CritterEscape.IsPreLevel) {
			SetupPreLevelScene();
		} else if (CritterEscape.IsBonus) {
			SetupPostBonusLevelScene();
		} else {
			SetupPostLevelScene();
		}

		CritterEscape.IsPreLevel = false;
		CritterEscape.IsBonus = false;
		CritterEscape.InterLevelControl = this;
	}

	private void SetupPreLevelScene()
    {
		CritterEscape.PlaySound(NewItem, Vector3.zero);
		CritterEscape.DisplayMenu("PreLevelMenu");
	}

	private void SetupPostLevelScene()
    {
        // Play the achievment sound, if needed
		if (CritterEscape.GotAchievement || CritterEscape.FoundHiddenItem) {
			// Started by name so it can be stopped by the same string; either flag plays the
			// sound.
			StartCoroutine("PlayAchievmentSound");
		}
        
		CritterEscape.PlaySound(LevelComplete, Vector3.zero);
		CritterEscape.DisplayMenu("PostLevelMenu");
	}

	private void SetupPostBonusLevelScene()
    {
		// After a bonus level the challenge sound always plays, with no flag check.
		StartCoroutine("PlayAchievmentSound");
		CritterEscape.PlaySound(LevelComplete, Vector3.zero);
		CritterEscape.DisplayMenu("PostBonusMenu");
	}

	private IEnumerator PlayAchievmentSound()
    {
		// The 2 second wait makes ChallengeComplete play after the LevelComplete sound started
		// alongside it.
		yield return new WaitForSeconds(2f);
		CritterEscape.PlaySound(ChallengeComplete, Vector3.zero);
	}
}
