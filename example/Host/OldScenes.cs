// Host example: the scenes of the older (sprite GUI) generation, built as their scene files would hold them.
using UnityEngine;

namespace Host
{
	public static class OldScenes
	{
		public static void Register()
		{
			// CritterEscape.LoadCutScene loads "Cutscene": one object holding CutsceneManager, which plays
			// CritterEscape.CutsceneToLoad and then moves on by itself.
			EngineHost.RegisterScene("Cutscene", () => new GameObject("CutsceneManager").AddComponent<CutsceneManager>());
			// The old build's first scene holds InitGame; its "MainMenu" holds the game object that shows
			// CritterEscape.DefaultMenu.
			// The sprite GUI's atlas materials and the title's intro animation are art: blank placeholders.
			EngineHost.RegisterAssetType("GUI/Materials/", typeof(Material));
			EngineHost.RegisterPrefab("Intros/MainIntro", () => new GameObject("MainIntro"));
			// PostBonusMenu shows one of three rating intros and drives the PostLevel_BaseScript on it
			// (the animated critter is art: a blank object holding the base script).
			foreach (string rating in new[] { "Excellent", "Great", "Good" })
				EngineHost.RegisterPrefab("Intros/PostLevel_" + rating, () => new GameObject("PostLevel_" + rating).AddComponent<PostLevel_BaseScript>().gameObject);
			// The between-levels scene CritterEscape.LevelCompleted loads: one object holding
			// InterLevelController (its sound clips are art, left empty).
			EngineHost.RegisterScene("InterLevel", () => new GameObject("InterLevelController").AddComponent<InterLevelController>());
			EngineHost.RegisterScene("InitGame", () => new GameObject("InitGame").AddComponent<InitGame>());
			EngineHost.RegisterScene("MainMenu", () => new GameObject("CritterEscape").AddComponent<CritterEscapeGame>().ShowDefaultMenu = true);
		}
	}
}
