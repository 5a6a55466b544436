// Host example: builds the level scenes (Level_<id>), the between-levels scene and the critter prefab as the scene and prefab files would hold them.
using UnityEngine;

namespace Host
{
	public static class LevelScenes
	{
		/// <summary>Where the finish pad stands in every level: straight ahead (+z) of the start point.</summary>
		public static readonly Vector3 FinishPadPosition = new Vector3(0f, 0f, 20f);

		/// <summary>Where the captor under "Characters" stands: far behind the start point, asleep.</summary>
		public static readonly Vector3 GuardPosition = new Vector3(0f, 0f, -60f);

		/// <summary>Where the level's hidden crystal lies: to the right of the way to the finish pad.</summary>
		public static readonly Vector3 HiddenCrystalPosition = new Vector3(8f, 0f, 10f);

		public static void Register()
		{
			foreach (int id in CritterEscape.Levels.Keys)
				EngineHost.RegisterScene(CritterEscape.LevelSceneName(id), Level);
			// The critter (CritterEscape.PlayerPrefab / PlayerGHPrefab, loaded from "Prefabs/").
			EngineHost.RegisterPrefab("Prefabs/Player", () => Critter("Player"));
			EngineHost.RegisterPrefab("Prefabs/PlayerGH", () => Critter("PlayerGH"));
			// The effects the critter's fields point at (gas cloud, zap, hulk hit, splat).
			EngineHost.RegisterPrefab("Prefabs/Critter_Gaseous", () => Effect("Critter_Gaseous"));
			EngineHost.RegisterPrefab("Prefabs/Critter_Zap", () => Effect("Critter_Zap"));
			EngineHost.RegisterPrefab("Prefabs/Critter_HulkHit", () => Effect("Critter_HulkHit"));
			EngineHost.RegisterPrefab("Prefabs/Critter_Splat", () => Effect("Critter_Splat"));
		}

		/// <summary>
		/// One plain level layout: camera looking down on the ground, the start point, the "Characters" holder with
		/// one captor, the finish pad ahead of the start, the hidden crystal off to its side, and the level object holding LevelScript.
		/// </summary>
		static void Level()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 30f, -15f);
			camera.transform.eulerAngles = new Vector3(60f, 0f, 0f);

			GameObject ground = new GameObject("Ground");
			ground.layer = ModularAI.REGame.CollisionLayer;
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
			ground.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));

			GameObject start = new GameObject("StartPoint");
			start.tag = "StartPoint";

			GameObject characters = new GameObject("Characters");
			GameObject guard = new GameObject("WelkGuard");
			guard.transform.SetParent(characters.transform, false);
			guard.transform.position = GuardPosition;
			guard.AddComponent<NPC_WelkGuard>();

			GameObject pad = new GameObject("FinishPad");
			pad.transform.position = FinishPadPosition;
			BoxCollider padCollider = pad.AddComponent<BoxCollider>();
			padCollider.isTrigger = true;
			padCollider.size = new Vector3(4f, 2f, 4f);
			pad.AddComponent<FinishPadTrigger>();

			GameObject hidden = new GameObject("Pickup_TacoG");
			hidden.transform.position = HiddenCrystalPosition;
			hidden.AddComponent<SphereCollider>().isTrigger = true;
			hidden.AddComponent<MeshRenderer>();
			hidden.AddComponent<Pickup_TacoG>();

			new GameObject("Level").AddComponent<LevelScript>();
		}

		/// <summary>
		/// The critter: CEPlayer with its CharacterController on the root; the three models ("Critter" with the
		/// helmet and the Welk hat, "Hulk", "MightyMuck"), each with its Animation and renderer; the trail bone,
		/// the zap and triforce bones, and the effect prefabs its fields point at.
		/// </summary>
		static GameObject Critter(string name)
		{
			GameObject root = new GameObject(name);
			root.AddComponent<CharacterController>();
			CEPlayer player = root.AddComponent<CEPlayer>();

			GameObject critter = Model(root, "Critter");
			player.PrimaryCritterRenderer = critter.GetComponent<Renderer>();
			player.BaseCritterMaterial = player.PrimaryCritterRenderer.sharedMaterial;
			player.Helmet = Model(critter, "Helmet");
			player.WelkHat = Model(critter, "WelkHat").GetComponent<Renderer>();
			player.WelkHat.enabled = false;
			Model(root, "Hulk");
			Model(root, "MightyMuck");
			player.TriforceBone = Child(critter, "TriforceBone");
			player.ZapBone = Child(critter, "ZapBone");
			Child(root, "Trailbone");

			player.pGaseous = Resources.Load<GameObject>("Prefabs/Critter_Gaseous");
			player.pZap = Resources.Load<GameObject>("Prefabs/Critter_Zap");
			player.pHulkHit = Resources.Load<GameObject>("Prefabs/Critter_HulkHit");
			player.CritterSplatPrefab = Resources.Load<GameObject>("Prefabs/Critter_Splat");
			return root;
		}

		/// <summary>A model: its Animation (clips by name) and a renderer with its own material.</summary>
		static GameObject Model(GameObject parent, string name)
		{
			GameObject model = Child(parent, name).gameObject;
			model.AddComponent<Animation>();
			model.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Selrolin/UnlitColoredTexture"));
			return model;
		}

		static Transform Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.transform;
		}

		static GameObject Effect(string name)
		{
			GameObject effect = new GameObject(name);
			effect.AddComponent<MeshRenderer>();
			return effect;
		}
	}
}
