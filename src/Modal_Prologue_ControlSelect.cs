/*
 * Shows a modal where the player picks joystick or path-drawing controls. Show loads the prefab
 * only when no instance exists. Awake records the instance and marks the saved scheme, and Start
 * animates the modal in and accepts input after one second. Tapping either option saves the scheme
 * and goes through ClosePressed to the outro. The outro runs the stored dismiss handler once,
 * clears it and destroys the modal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;

public class Modal_Prologue_ControlSelect : MonoBehaviour {

	public static Modal_Prologue_ControlSelect instance;

	public Image DPad_Selected;
	public Image Path_Selected;
	public Image Modal;	
	public AudioSource MenuWhoosh;
	public Transform Container;

	bool isReady = false;
	static System.Action onDismissed;


	public static void Show(System.Action onDismissedHandler = null)
	{
		// The handler is stored even when a modal already exists, so a second Show replaces the
		// first caller's handler.
		onDismissed = onDismissedHandler;

		if (Modal_Prologue_ControlSelect.instance == null)
			Instantiate(Resources.Load("UI/Modal_Prologue_ControlSelect",typeof(GameObject)));
	}

	void Awake()
	{
		Modal_Prologue_ControlSelect.instance = this;

		this.Modal.SetAlpha(1f);
		// The container is raised 1000 units here, and Start tweens it back down to local y 0
		// after a 0.5 second delay.
		this.Container.transform.localPosition += Vector3.up * 1000;
		
		// Any scheme other than PathDrawing marks the DPad option, so exactly one marker is on.
		this.DPad_Selected.enabled = Player.Data.ControlScheme == (int)CritterEscape.ControlSchemes.PathDrawing ? false : true;
		this.Path_Selected.enabled = Player.Data.ControlScheme == (int)CritterEscape.ControlSchemes.PathDrawing ? true : false;
	}

	IEnumerator Start()
	{
		if (this.MenuWhoosh)
			this.MenuWhoosh.Play();

		LeanTween.alpha(Modal.gameObject, 0.7f, 0.3f).setUseEstimatedTime(true);
		LeanTween.moveLocalY(this.Container.gameObject,0,2f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.5f);

		yield return new WaitForSeconds(1f);

		this.isReady = true;
	}

	public void ClosePressed()
	{
		// Taps are ignored until Start sets isReady, and Outro_Sequence clears it so repeated taps
		// start only one outro.
		if (!this.isReady)
			return;

		StartCoroutine(Outro_Sequence());
	}

	IEnumerator Outro_Sequence()
	{
		this.isReady = false;

		if (this.MenuWhoosh)
			this.MenuWhoosh.Play(); 	

		LeanTween.alpha(Modal.gameObject, 0f, 0.5f).setUseEstimatedTime(true).setDelay(0.1f);
		LeanTween.scale(this.Container.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);

		yield return new WaitForSeconds(0.8f);

		if (Modal_Prologue_ControlSelect.onDismissed != null)
			Modal_Prologue_ControlSelect.onDismissed();

		Modal_Prologue_ControlSelect.onDismissed = null;

		GameObject.Destroy(this.gameObject);
	}	

	public void OnButtonTapped_DPad()
	{
		Player.ControlScheme = CritterEscape.ControlSchemes.Joystick;
		Player.Save();
		DPad_Selected.enabled = true;
		Path_Selected.enabled = false;
		// If the modal is not ready yet, the scheme is still saved but the modal stays open.
		ClosePressed();
	}

	public void OnButtonTapped_Path()
	{
		Player.ControlScheme = CritterEscape.ControlSchemes.PathDrawing;
		Player.Save();
		DPad_Selected.enabled = false;
		Path_Selected.enabled = true;		
		ClosePressed();
	}	

}
