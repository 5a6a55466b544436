// Host example: builds the remaining modal and card prefabs (online-only notice, prologue control choice, preview card).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Registers three prefab builders with EngineHost and constructs each on demand. The two
	/// modals start from Prefabs.Modal, which returns the modal component and hands back its
	/// content box through out. Titles, messages and buttons are then added into that box. The
	/// preview card is built from scratch with a backdrop, top and bottom borders, and a content
	/// panel. Each builder returns the root object that its registered prefab path yields.
	/// </summary>
	public static class ModalPrefabs
	{
		public static void Register()
		{
			EngineHost.RegisterPrefab("UI/Modal_OnlineOnly", OnlineOnly);
			EngineHost.RegisterPrefab("UI/Modal_Prologue_ControlSelect", ControlSelect);
			EngineHost.RegisterPrefab("UI/PreviewMenu", Preview);
		}

		static GameObject OnlineOnly()
		{
			GameObject box;
			// Contents go into box, but the prefab root returned below is the modal's own
			// GameObject.
			Modal_OnlineOnly modal = Prefabs.Modal<Modal_OnlineOnly>(out box);
			Scenes.Child<Text>(box, "Text_Message").text = "This needs an internet connection.";
			Scenes.Button(box, "Button_Close", modal.ClosePressed);
			return modal.gameObject;
		}

		static GameObject ControlSelect()
		{
			GameObject box;
			Modal_Prologue_ControlSelect modal = Prefabs.Modal<Modal_Prologue_ControlSelect>(out box);
			Scenes.Child<Text>(box, "Text_Title").text = "Choose your controls";
			Transform dpad = Scenes.Button(box, "Button_DPad", modal.OnButtonTapped_DPad);
			// Each selection mark sits inside its own choice button and is handed to the modal,
			// which switches them.
			modal.DPad_Selected = Scenes.Child<Image>(dpad.gameObject, "DPad_Selected");
			Transform path = Scenes.Button(box, "Button_Path", modal.OnButtonTapped_Path);
			modal.Path_Selected = Scenes.Child<Image>(path.gameObject, "Path_Selected");
			return modal.gameObject;
		}

		static GameObject Preview()
		{
			GameObject root = new GameObject("PreviewMenu");
			PreviewMenu menu = root.AddComponent<PreviewMenu>();
			// The backdrop covers the screen; a tap anywhere on it continues.
			menu.Preview_BG = Scenes.Child<RawImage>(root, "Preview_BG");
			menu.Preview_BG.gameObject.AddComponent<Button>().onClick.AddListener(menu.OnTapped);
			menu.Border_Top = Scenes.Child<Image>(root, "Border_Top").gameObject;
			menu.Border_Bottom = Scenes.Child<Image>(root, "Border_Bottom").gameObject;
			// Preview_Type sits on the top border, while title and description sit inside the
			// content panel.
			menu.Preview_Type = Label(menu.Border_Top, "Preview_Type");
			menu.ContentPanel = Scenes.Child<Image>(root, "ContentPanel").gameObject;
			menu.Preview_Title = Label(menu.ContentPanel, "Preview_Title");
			menu.Preview_Description = Label(menu.ContentPanel, "Preview_Description");
			menu.Preview_Image = Scenes.Child<RawImage>(menu.ContentPanel, "Preview_Image");
			// TapToContinue sits in the bottom border and gets fixed, unlocalized text.
			menu.TapToContinue = Scenes.Child<Text>(menu.Border_Bottom, "TapToContinue");
			menu.TapToContinue.text = "Tap to continue";
			return root;
		}

		/// <summary>A child Text with the LocalizedText that fills it.</summary>
		static LocalizedText Label(GameObject parent, string name)
		{
			// The Text stays on the object and LocalizedText is added beside it; the returned
			// component is the one the menu fields hold.
			return Scenes.Child<Text>(parent, name).gameObject.AddComponent<LocalizedText>();
		}
	}
}
