/*
 * Runs the settings modal for control scheme, sound, music and language. Show loads the prefab
 * only when no instance exists. Awake hides the language panels, sets the toggle markers from the
 * player's saved state, and fills the language list once the current language's info arrives.
 * Start fades and scales the container in and accepts input after one second. The control, sound
 * and music handlers save or toggle right away and redraw their markers, while language changes go
 * through LanguageSelected. ClosePressed plays the outro, which runs the stored dismiss handler
 * once, clears it and destroys the modal.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Client.Extensions;

public class Modal_Settings : MonoBehaviour {

	public static Modal_Settings instance;

	public GameObject Panel_Modal;
	public GameObject Panel_SelectLanguage;
	public GameObject Template_Language;
	public Text Text_CurrentLanguage;

	public Image DPad_Selected;
	public Image Path_Selected;
	public Image Music_Disabled;
	public Image Sound_Disabled;

	public Image Modal;	
	public AudioSource MenuWhoosh;
	public Transform Container;

	bool isReady = false;
	static System.Action onDismissed;

	public static void Show(System.Action onDismissedHandler = null)
	{
		onDismissed = onDismissedHandler;

		if (Modal_Settings.instance == null)
			Instantiate(Resources.Load("UI/Modal_Settings",typeof(GameObject)));
	}

	void Awake()
	{
		Modal_Settings.instance = this;

		this.Modal.color = new Color(0, 0, 0, 0);
		// The container starts at zero scale so the elastic tween in Start grows it to full size.
		this.Container.transform.localScale = Vector3.zero;

		// Reads Player.ControlScheme here; the tap handlers write it back through the same property,
		// as 0 or 1.
		this.DPad_Selected.enabled = Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing ? false : true;
		this.Path_Selected.enabled = Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing ? true : false;
		this.Music_Disabled.enabled = Player.MusicEnabled ? false : true;
		this.Sound_Disabled.enabled = Player.Muted;

		this.Panel_Modal.SetActive(false);
		this.Panel_SelectLanguage.SetActive(false);
		this.Template_Language.SetActive(false);

		// The language list is built only inside this callback, sorted by localized name, with one
		// button per entry cloned from Template_Language.
		Norvelia.Localization.GetLanguageInfo(Norvelia.Localization.CurrentLanguage, delegate(LanguageModel info) {
			this.Text_CurrentLanguage.text = info.LocalizedName;

			Norvelia.Localization.LanguageInfo.Values.OrderBy((LanguageModel m) => { return m.LocalizedName; })
				.ToList().ForEach((LanguageModel m)=>{
					this.AddLanguage(m);
				});

		}, true);
	}

	IEnumerator Start()
	{
		if (this.MenuWhoosh)
			this.MenuWhoosh.Play();

		LeanTween.alpha(Modal.gameObject, 0.7f, 0.3f).setUseEstimatedTime(true);
		LeanTween.scale(this.Container.gameObject,Vector3.one,1f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.1f);

		yield return new WaitForSeconds(1f);

		this.isReady = true;
	}

	void AddLanguage(LanguageModel model)
	{
		// Each clone is parented beside the template and given the template's local position, unit
		// scale and no rotation. The id stored with SetId is what LanguageSelected reads back with
		// GetId.
		GameObject obj = Instantiate(this.Template_Language);
		obj.SetActive(true);
		Transform t = obj.transform;
		t.SetParent(Template_Language.transform.parent);
		t.localPosition = Template_Language.transform.localPosition;
		t.localScale = Vector3.one;
		t.localRotation	= Quaternion.identity;

		obj.SetId(model.Id);
		obj.GetComponentInChildren<UnityEngine.UI.Text>().text = model.LocalizedName;
	}

	public void ClosePressed()
	{
		if (!this.isReady)
			return;

		this.StartCoroutine(Outro_Sequence());	
	}

	public void ChangeLanguagePressed()
	{
		this.Panel_SelectLanguage.SetActive(true);
	}

	public void LanguageSelected(GameObject obj)
	{
		this.Panel_SelectLanguage.SetActive(false);
		int selected = obj.GetId();
		// Reselecting the language already loaded only closes the list.
		if ((int)Norvelia.Localization.CurrentLanguage == selected)
			return;

		// Panel_Modal stays visible until the language info callback below finishes.
		this.Panel_Modal.SetActive(true);

		Norvelia.Localization.SetLanguage((Languages)selected, delegate(bool success) {
			Debug.LogFormat("Setting Language to [{0}] {1}!",((Languages)selected).ToString(), success ? "Succeeded" : "Failed");

			// The current-language label and the "lang" pref are both updated inside this info
			// callback, which runs whether SetLanguage reported success or failure.
			Norvelia.Localization.GetLanguageInfo(Norvelia.Localization.CurrentLanguage, delegate(LanguageModel info) {
				this.Text_CurrentLanguage.text = info.LocalizedName;
				PlayerPrefs.SetInt("lang",selected);
				this.Panel_Modal.SetActive(false);
			}, true);
		});
	}

	IEnumerator Outro_Sequence()
	{
		this.isReady = false;

		if (this.MenuWhoosh)
			this.MenuWhoosh.Play();

		LeanTween.alpha(Modal.gameObject, 0f, 0.5f).setUseEstimatedTime(true).setDelay(0.1f);
		LeanTween.scale(this.Container.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);

		yield return new WaitForSeconds(0.8f);

		if (Modal_Settings.onDismissed != null)
			Modal_Settings.onDismissed();

		Modal_Settings.onDismissed = null;

		GameObject.Destroy(this.gameObject);
	}


	public void OnButtonTapped_DPad()
	{
		// Unlike the prologue modal, the scheme buttons here leave the modal open and only move
		// the marker.
		Player.ControlScheme = CritterEscape.ControlSchemes.Joystick;
		Player.Save();

		DPad_Selected.enabled = true;
		Path_Selected.enabled = false;
	}

	public void OnButtonTapped_Path()
	{
		Player.ControlScheme = CritterEscape.ControlSchemes.PathDrawing;
		Player.Save();

		DPad_Selected.enabled = false;
		Path_Selected.enabled = true;
	}
	
	public void OnButtonTapped_Sound()
	{
		CritterEscape.ToggleSound();
		// The marker is read back from Player.Muted after the toggle instead of being flipped
		// locally.
		Sound_Disabled.enabled = Player.Muted;
	}

	public void OnButtonTapped_Music()
	{
		CritterEscape.ToggleMusic();
		Music_Disabled.enabled = Player.MusicEnabled ? false : true;
	}
}
