// Host example: builds UI_Costumes (CostumeMenu with its CostumeCritter) and the helmet prefabs
// Costumes/Prefabs/tally_{id} as the scene and prefab files would hold them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Registers the costume screen and one helmet prefab per costume id with EngineHost, then
	/// builds them on demand as object trees wired to CostumeMenu. UICostumes creates each panel
	/// and widget through Scenes.Child, fills every field the menu reads, and binds button clicks
	/// to menu methods. Critter assembles the 3-D model branch. CostumeTile forwards a tile's click
	/// along with the tile itself, so every copy made from Template_Costume reports its own object.
	/// </summary>
	public static class CostumeScenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("UI_Costumes", UICostumes);
			foreach (int id in CritterEscape.Costumes.Keys)
			{
				// Name is declared inside the loop, so each lambda captures its own value; id 3
				// registers Costumes/Prefabs/tally_3, which builds an object named tally_3.
				string name = "tally_" + id;
				EngineHost.RegisterPrefab("Costumes/Prefabs/" + name, () => Helmet(name));
			}
		}

		static GameObject Helmet(string name)
		{
			// A helmet is just a named object with a MeshRenderer, the same component type the
			// critter's Helmet slot holds.
			GameObject helmet = new GameObject(name);
			helmet.AddComponent<MeshRenderer>();
			return helmet;
		}

		static void UICostumes()
		{
			GameObject root = new GameObject("UI_Costumes");
			CostumeMenu menu = root.AddComponent<CostumeMenu>();
			menu.Click = Scenes.Child<AudioSource>(root, "Click");

			// The background and critter panels sit 500 to the right; Start slides them in.
			menu.Panel_Background = Scenes.Child<RectTransform>(root, "Panel_Background");
			menu.Panel_Background.localPosition = new Vector3(500, 0, 0);
			GameObject grid = Scenes.Child<RectTransform>(menu.Panel_Background.gameObject, "Grid").gameObject;
			menu.Template_Costume = Scenes.Child<Image>(grid, "Template_Costume").gameObject;
			Scenes.Child<RawImage>(menu.Template_Costume, "Image");
			Scenes.Child<Image>(menu.Template_Costume, "Locked");
			// The Equipped mark starts hidden, while the image and Locked overlay start shown.
			Scenes.Child<Image>(menu.Template_Costume, "Equipped").gameObject.SetActive(false);
			// CostumeTile and Button go on the template itself, so any copy made from it carries
			// the same click path.
			CostumeTile tile = menu.Template_Costume.AddComponent<CostumeTile>();
			tile.Menu = menu;
			// The click goes through tile.Tapped rather than straight to the menu so the handler
			// receives the tile's GameObject.
			menu.Template_Costume.AddComponent<Button>().onClick.AddListener(tile.Tapped);

			menu.Panel_Critter = Scenes.Child<RectTransform>(root, "Panel_Critter");
			menu.Panel_Critter.localPosition = new Vector3(500, 0, 0);
			// The critter is built inside the critter panel, so it moves with that panel when
			// Start slides it in.
			menu.Critter = Critter(menu.Panel_Critter.gameObject);

			menu.Panel_Info = Scenes.Child<RectTransform>(root, "Panel_Info");
			GameObject info = menu.Panel_Info.gameObject;
			// The info texts are LocalizedText components, whereas the unlock progress count below
			// is a plain Text.
			menu.Text_Name = Scenes.Child<LocalizedText>(info, "Text_Name");
			menu.Text_Description = Scenes.Child<LocalizedText>(info, "Text_Description");
			menu.Icon_Music = Scenes.Child<Image>(info, "Icon_Music").gameObject;
			menu.Icon_Power = Scenes.Child<Image>(info, "Icon_Power").gameObject;
			menu.Text_BonusDescription = Scenes.Child<LocalizedText>(info, "Text_BonusDescription");

			menu.Panel_Locked = Scenes.Child<RectTransform>(info, "Panel_Locked").gameObject;
			menu.Text_UnlockDescription = Scenes.Child<LocalizedText>(menu.Panel_Locked, "Text_UnlockDescription");
			menu.Slider_UnlockProgress = Scenes.Child<Slider>(menu.Panel_Locked, "Slider_UnlockProgress");
			menu.Text_UnlockProgress = Scenes.Child<Text>(menu.Panel_Locked, "Text_UnlockProgress");

			menu.Panel_Unlocked = Scenes.Child<RectTransform>(info, "Panel_Unlocked").gameObject;
			menu.Panel_Unlocked_Equip = Scenes.Child<RectTransform>(menu.Panel_Unlocked, "Panel_Unlocked_Equip").gameObject;
			Scenes.Button(menu.Panel_Unlocked_Equip, "Button_Equip", menu.OnButtonTapped_Equip);
			menu.Panel_Unlocked_Equipped = Scenes.Child<RectTransform>(menu.Panel_Unlocked, "Panel_Unlocked_Equipped").gameObject;
			// The equipped label is a fixed string, unlike the localized texts of the info panel.
			Scenes.Child<Text>(menu.Panel_Unlocked_Equipped, "Text_Equipped").text = "Equipped";

			Scenes.Button(root, "Button_Back", menu.OnButtonTapped_Back);
		}

		/// <summary>The 3-D critter: a model with its animations, body renderer and the helmet in place.</summary>
		static CostumeCritter Critter(GameObject parent)
		{
			CostumeCritter critter = Scenes.Child<CostumeCritter>(parent, "CostumeCritter");
			critter.ModelContainer = Scenes.Child<Transform>(critter.gameObject, "ModelContainer");
			critter.Critter = Scenes.Child<Animation>(critter.ModelContainer.gameObject, "tally").gameObject;
			critter.CritterRenderer = Scenes.Child<SkinnedMeshRenderer>(critter.Critter, "tally_body");
			// The body starts with the material at Costumes/Materials/tally_0_critter, whichever
			// costume is later shown.
			critter.CritterRenderer.sharedMaterial = Resources.Load<Material>("Costumes/Materials/tally_0_critter");
			critter.Helmet = Scenes.Child<MeshRenderer>(critter.Critter, "Helmet").gameObject;
			return critter;
		}
	}

	/// <summary>The tile's onClick as the scene sets it: OnButtonTapped_Costume with the tile itself as argument.</summary>
	public class CostumeTile : MonoBehaviour
	{
		public CostumeMenu Menu;
		/// <summary>
		/// Menu is assigned when the scene is built; the call passes this tile's GameObject, not
		/// the Button.
		/// </summary>
		public void Tapped() { Menu.OnButtonTapped_Costume(gameObject); }
	}
}
