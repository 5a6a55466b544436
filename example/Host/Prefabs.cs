// Host example: builds the prefabs the code loads through Resources.Load, as the prefab files would
// hold them: objects, components, field values and button wiring.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Prefabs
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterPrefab("UI/Modal_NeedsUpdate", NeedsUpdate);
			EngineHost.RegisterPrefab("UI/Modal_Settings", Settings);
		}

		/// <summary>
		/// The skeleton the modal prefabs share: the modal's script on the root, and its Modal (the dimmed backdrop),
		/// MenuWhoosh and Container fields pointing at children of those names. box is the container.
		/// </summary>
		internal static T Modal<T>(out GameObject box) where T : MonoBehaviour
		{
			GameObject root = new GameObject(typeof(T).Name);
			T modal = root.AddComponent<T>();
			typeof(T).GetField("Modal").SetValue(modal, Scenes.Child<Image>(root, "Modal"));
			typeof(T).GetField("MenuWhoosh").SetValue(modal, Scenes.Child<AudioSource>(root, "MenuWhoosh"));
			box = Scenes.Child<Transform>(root, "Container").gameObject;
			typeof(T).GetField("Container").SetValue(modal, box.transform);
			return modal;
		}

		static GameObject NeedsUpdate()
		{
			GameObject box;
			Modal_NeedsUpdate modal = Modal<Modal_NeedsUpdate>(out box);
			Scenes.Child<Text>(box, "Text_Message").text = "A new version is available.";
			Scenes.Button(box, "Button_Close", modal.ClosePressed);
			return modal.gameObject;
		}

		static GameObject Settings()
		{
			GameObject box;
			Modal_Settings modal = Modal<Modal_Settings>(out box);
			GameObject root = modal.gameObject;
			modal.Text_CurrentLanguage = Scenes.Child<Text>(box, "Text_CurrentLanguage");
			Scenes.Button(box, "Button_DPad", modal.OnButtonTapped_DPad);
			modal.DPad_Selected = Scenes.Child<Image>(box, "DPad_Selected");
			Scenes.Button(box, "Button_Path", modal.OnButtonTapped_Path);
			modal.Path_Selected = Scenes.Child<Image>(box, "Path_Selected");
			Scenes.Button(box, "Button_Music", modal.OnButtonTapped_Music);
			modal.Music_Disabled = Scenes.Child<Image>(box, "Music_Disabled");
			Scenes.Button(box, "Button_Sound", modal.OnButtonTapped_Sound);
			modal.Sound_Disabled = Scenes.Child<Image>(box, "Sound_Disabled");
			Scenes.Button(box, "Button_Language", modal.ChangeLanguagePressed);
			Scenes.Button(box, "Button_Close", modal.ClosePressed);
			modal.Panel_SelectLanguage = Scenes.Child<Image>(root, "Panel_SelectLanguage").gameObject;
			// The rows sit in a list that stays active: the modal reads each row's text right after cloning it.
			modal.Template_Language = Scenes.Child<Image>(Scenes.Child<Transform>(root, "LanguageList").gameObject, "Template_Language").gameObject;
			Scenes.Child<Text>(modal.Template_Language, "Text");
			LanguageRow row = modal.Template_Language.AddComponent<LanguageRow>();
			row.Settings = modal;
			modal.Template_Language.AddComponent<Button>().onClick.AddListener(row.Tapped);
			modal.Panel_Modal = Scenes.Child<Image>(root, "Panel_Modal").gameObject;
			return root;
		}
	}

	/// <summary>The row's onClick as the prefab sets it: LanguageSelected with the row itself as argument.</summary>
	public class LanguageRow : MonoBehaviour
	{
		public Modal_Settings Settings;
		public void Tapped() { Settings.LanguageSelected(gameObject); }
	}
}
