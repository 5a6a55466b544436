using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The members of CritterEscape typed by the in-level classes (CEPlayer, LevelScript, LineDrawer,
/// CameraController, InterLevelController), and the end of a level.
/// </summary>
public static partial class CritterEscape
{
	/// <summary>The critter in the level; kept by Player.Object.</summary>
	public static CEPlayer Player
	{
		get { return global::Player.Object; }
		set { global::Player.Object = value; }
	}

	public static LevelScript ActiveLevelScript;

	public static LineDrawer ActiveLineDrawer;

	public static CameraController CameraController;

	/// <summary>The between-levels scene (InterLevelController picks the results screen there).</summary>
	public static string InterLevelScene = "InterLevel";

	/// <summary>Set in InterLevelController's Start, read by PostBonusMenu for its sounds.</summary>
	public static InterLevelController InterLevelControl;

	/// <summary>Seconds the level fades out before the next scene opens.</summary>
	public static float LevelEndDelay = 1f;

	/// <summary>
	/// The critter died (its death sequence has played): the run ends, the level script logs the
	/// failure and unloads the level, and the same level starts again.
	/// </summary>
	public static void LevelFailed()
	{
		if (!EndRun()) return;
		if (ActiveLevelScript != null)
		{
			ActiveLevelScript.OnLevelFailed();
			ActiveLevelScript.OnLevelUnload();
		}
		ReloadLevel();
	}

	/// <summary>
	/// The critter reached the exit (or took the last bonus crystal): the level's progress (completed,
	/// crystal, challenge) is saved, the level script logs it and unloads the level, and after the
	/// fade-out the between-levels scene shows the results (the bonus results in the bonus chapter).
	/// </summary>
	public static void LevelCompleted()
	{
		if (!EndRun()) return;
		// The HUD only marks these challenges failed; finished without failing, they are done.
		ChallengeTypes challenge = GetLevelData(CurrentLevel).Challenge;
		if ((challenge == ChallengeTypes.Sneaky || challenge == ChallengeTypes.Speedy || challenge == ChallengeTypes.Risky) && !HasFailedChallenge)
			ChallengeCompleted = true;
		SaveLevelProgress();
		IsBonus = CurrentChapter == BonusChapter;
		EndLevelScript();
		Game.StartCoroutine(AfterFadeOut(() => SceneManager.LoadScene(InterLevelScene)));
	}

	/// <summary>The last prologue item was taken: progress is saved and play goes on with the next level.</summary>
	public static void PrologueLevelCompleted()
	{
		if (!EndRun()) return;
		SaveLevelProgress();
		EndLevelScript();
		Game.StartCoroutine(AfterFadeOut(NextLevel));
	}

	/// <summary>The chapter of the bonus levels.</summary>
	const int BonusChapter = 5;

	/// <summary>Ends the current run once; false if it has already ended.</summary>
	static bool EndRun()
	{
		if (GameplayEnded) return false;
		GameplayActive = false;
		GameplayEnded = true;
		return true;
	}

	static void SaveLevelProgress()
	{
		global::Player.UpdateCurrentLevelProgress();
		global::Player.Save();
	}

	static IEnumerator AfterFadeOut(System.Action next)
	{
		LevelFadeIn = false;
		yield return new WaitForSeconds(LevelEndDelay);
		next();
	}

	/// <summary>The level script's part of a completed level: it logs the result and unloads the level.</summary>
	static void EndLevelScript()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.OnLevelComplete();
		ActiveLevelScript.OnLevelUnload();
	}
}
