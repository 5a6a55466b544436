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
			// The sprite GUI's atlas materials and the title's intro animation are art: blank placeholders.
			EngineHost.RegisterAssetType("GUI/Materials/", typeof(Material));
			EngineHost.RegisterPrefab("Intros/MainIntro", () => new GameObject("MainIntro"));
			// PostBonusMenu shows one of three rating intros, each holding the results critter (TallyIntro);
			// its costume body materials are art.
			EngineHost.RegisterAssetType("Costumes/Materials/", typeof(Material));
			foreach (string rating in new[] { "Excellent", "Great", "Good" })
			{
				string name = "PostLevel_" + rating;
				EngineHost.RegisterPrefab("Intros/" + name, () => ResultsCritter(name));
			}
			// The between-levels scene CritterEscape.LevelCompleted loads: one object holding
			// InterLevelController (its sound clips are art, left empty).
			EngineHost.RegisterScene("InterLevel", () => new GameObject("InterLevelController").AddComponent<InterLevelController>());
			// The old build's first scene holds InitGame; its "MainMenu" holds the game object that shows
			// CritterEscape.DefaultMenu.
			EngineHost.RegisterScene("InitGame", () => new GameObject("InitGame").AddComponent<InitGame>());
			EngineHost.RegisterScene("MainMenu", () => new GameObject("CritterEscape").AddComponent<CritterEscapeGame>().ShowDefaultMenu = true);
		}

		/// <summary>The results critter: a model with its animations, body renderer, helmet and sound source.</summary>
		static GameObject ResultsCritter(string name)
		{
			GameObject root = new GameObject(name);
			TallyIntro intro = root.AddComponent<TallyIntro>();
			intro.Source = root.AddComponent<AudioSource>();
			intro.ModelContainer = Scenes.Child<Transform>(root, "ModelContainer");
			intro.Critter = Scenes.Child<Animation>(intro.ModelContainer.gameObject, "tally").gameObject;
			intro.CritterRenderer = Scenes.Child<SkinnedMeshRenderer>(intro.Critter, "tally_body");
			intro.Helmet = Scenes.Child<MeshRenderer>(intro.Critter, "Helmet").gameObject;
			return root;
		}
	}
}
