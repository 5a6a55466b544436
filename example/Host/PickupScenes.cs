// Host example: builds the pickup and power-up prefabs a level holds as the scene and prefab files would hold them.
using UnityEngine;

namespace Host
{
	public static class PickupScenes
	{
		/// <summary>The hat prefabs CEPlayer.ActivateHat swaps in (Hats/hat_{name}_prefab).</summary>
		static readonly string[] Hats =
		{
			"basic", "clown", "cowboy", "fire", "fruit", "hazmat", "headphones", "kilowatt", "nerd", "ninja",
			"tophat", "viking", "winged", "ninjette", "brutus", "santa", "pirate", "nvg"
		};

		public static void Register()
		{
			// The puff shown when a power-up starts or a pickup is taken (CritterEscape.PoofPrefab).
			EngineHost.RegisterPrefab("Prefabs/Poof", () => Effect("Poof"));
			// The crystal a present throws out (Pickup_Present.CrystalPrefab): it falls by its rigidbody and waits before it can be taken.
			EngineHost.RegisterPrefab("Prefabs/Pickup_TacoR", ThrownCrystal);
			// The ghost power-up's footprints; CEPlayer sets their Owner.
			EngineHost.RegisterPrefab("Effects/StealthFootprints", () => Effect("StealthFootprints").AddComponent<StealthFootprints>().gameObject);
			// The speed trail's material, the hat materials and the plain crystal material of a crystal taken before.
			EngineHost.RegisterAssetType("Effects/DashMat", typeof(Material));
			EngineHost.RegisterAssetType("Hats/Materials/", typeof(Material));
			EngineHost.RegisterAssetType("Materials/Unlit_Atlas_Crystal", typeof(Material));
			foreach (string hat in Hats)
			{
				string name = "hat_" + hat + "_prefab";
				EngineHost.RegisterPrefab("Hats/" + name, () => Hat(name));
			}
		}

		static GameObject ThrownCrystal()
		{
			GameObject crystal = new GameObject("Pickup_TacoR");
			crystal.AddComponent<SphereCollider>().isTrigger = true;
			crystal.AddComponent<Rigidbody>();
			crystal.AddComponent<MeshRenderer>();
			crystal.AddComponent<Pickup_TacoR>();
			return crystal;
		}

		static GameObject Effect(string name)
		{
			GameObject effect = new GameObject(name);
			effect.AddComponent<MeshRenderer>();
			return effect;
		}

		/// <summary>A hat: its model (drawn with the critter's tintable shader) under the root; the winged hat carries its particle script.</summary>
		static GameObject Hat(string name)
		{
			GameObject hat = new GameObject(name);
			GameObject model = new GameObject("Model");
			model.transform.parent = hat.transform;
			model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Selrolin/UnlitColoredTexture"));
			if (name == "hat_winged_prefab") hat.AddComponent<WingedHatParticleScript>();
			return hat;
		}
	}
}
