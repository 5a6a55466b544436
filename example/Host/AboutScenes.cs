// Host example: builds UI_About and the Modal_Support prefab as the scene and prefab files would hold them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class AboutScenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("UI_About", UIAbout);
			EngineHost.RegisterPrefab("UI/Modal_Support", Support);
		}

		static void UIAbout()
		{
			GameObject root = new GameObject("UI_About");
			AboutMenu menu = root.AddComponent<AboutMenu>();
			Scenes.Button(root, "Button_Back", menu.OnButtonTapped_Back);
			Scenes.Button(root, "Button_Twitter", menu.OnButtonTapped_Twitter);
			Scenes.Button(root, "Button_Facebook", menu.OnButtonTapped_Facebook);
			Scenes.Button(root, "Button_Youtube", menu.OnButtonTapped_Youtube);
			Scenes.Button(root, "Button_PrivacyPolicy", menu.OnButtonTapped_PrivacyPolicy);
			Scenes.Button(root, "Button_SupportRequest", menu.OnButtonTapped_SupportRequest);
			Scenes.Button(root, "Button_Selrolin", menu.OnButtonTapped_Selrolin);
		}

		static GameObject Support()
		{
			GameObject root = new GameObject("Modal_Support");
			Modal_Support modal = root.AddComponent<Modal_Support>();
			modal.CloseButton = Scenes.Button(root, "Button_Close", modal.ClosedPressed);
			modal.RequestForm = Scenes.Child<Image>(root, "RequestForm").transform;
			GameObject form = modal.RequestForm.gameObject;
			Transform typeButton = Scenes.Button(form, "Button_ReportType", modal.ChangeReportTypePressed);
			modal.SelectedType = Scenes.Child<Text>(typeButton.gameObject, "SelectedType");
			modal.RequestEmail = Scenes.Child<InputField>(form, "RequestEmail");
			modal.RequestContent = Scenes.Child<InputField>(form, "RequestContent");
			Scenes.Button(form, "Button_Submit", modal.SubmitPressed);
			modal.DropdownOptions = Scenes.Child<Image>(form, "DropdownOptions").gameObject;
			// Awake hides DropdownOptions before it fills the rows and reads each row's Text with
			// GetComponentInChildren (active objects only), so the rows' parent must stay active: not under it.
			GameObject types = Scenes.Child<Transform>(form, "TypeOptions").gameObject;
			modal.Template_SupportType = Scenes.Child<Image>(types, "Template_SupportType").gameObject;
			Scenes.Child<Text>(modal.Template_SupportType, "Text");
			SupportTypeRow row = modal.Template_SupportType.AddComponent<SupportTypeRow>();
			row.Support = modal;
			modal.Template_SupportType.AddComponent<Button>().onClick.AddListener(row.Tapped);
			modal.RequestSubmitted = Scenes.Child<Image>(root, "RequestSubmitted").transform;
			modal.SubmittedText = Scenes.Child<Text>(modal.RequestSubmitted.gameObject, "SubmittedText");
			modal.SubmittedSubtext = Scenes.Child<Text>(modal.RequestSubmitted.gameObject, "SubmittedSubtext");
			return root;
		}
	}

	/// <summary>The row's onClick as the prefab sets it: ReportTypeSelected with the row itself as argument.</summary>
	public class SupportTypeRow : MonoBehaviour
	{
		public Modal_Support Support;
		public void Tapped() { Support.ReportTypeSelected(gameObject); }
	}
}
