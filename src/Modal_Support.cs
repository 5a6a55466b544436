/*
 * Runs the support request modal, where the player picks a report type from a dropdown, writes a
 * message and an optional email, and submits. Awake collapses the panels and fills the dropdown
 * with one option per ReportType value. Start scales the close button and the form in. isReady
 * gates both close and submit: it is cleared when either starts and set again only when the report
 * callback arrives. Submitting swaps the form for a status panel, calls Reports.Submit after half
 * a second, then shows a success or failure message. Closing collapses everything, runs the
 * dismiss handler and destroys the modal.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;
using Norvelia;
using Norvelia.Core.Shared.Models;

public class Modal_Support : MonoBehaviour {

	public static Modal_Support instance;

	public Transform CloseButton;
	public Transform RequestForm;
	public Transform RequestSubmitted;
	public GameObject DropdownOptions;
	public GameObject Template_SupportType;

	// Child Components
	public InputField RequestEmail;
	public InputField RequestContent;
	public Text SelectedType;
	public Text SubmittedText;
	public Text SubmittedSubtext;

	static System.Action onDismissed;
	bool isReady = false;
	ReportType selectedReportType = ReportType.other;

	public static void Show(System.Action onDismissedHandler = null)
	{
		onDismissed = onDismissedHandler;

		if (Modal_Support.instance == null)
			Instantiate(Resources.Load("UI/Modal_Support",typeof(GameObject)));
	}

	void Awake()
	{
		Modal_Support.instance = this;

		this.Template_SupportType.SetActive(false);
		this.DropdownOptions.SetActive(false);

		this.CloseButton.localScale = Vector3.zero;
		// A y scale of 0 collapses a panel flat, and the routines open and close panels by
		// tweening between this and full scale.
		this.RequestForm.localScale = new Vector3(1,0,1);
		this.RequestSubmitted.localScale = new Vector3(1,0,1);

		// Each option's id is its enum value, so ReportTypeSelected can cast GetId back to
		// ReportType.
		foreach(var type in Enum.GetValues(typeof(ReportType))) 
		{
			this.AddSupportType((ReportType)type);
		}

		this.SelectedType.text = this.GetLocalizedReportTypeString(selectedReportType);

		this.RequestForm.gameObject.SetActive(true);
		this.RequestSubmitted.gameObject.SetActive(false);
	}

	IEnumerator Start()
	{
		// The tweens start one frame after Awake, and input opens 0.15 seconds later, when the
		// form tween ends.
		yield return null;
		LeanTween.scale(this.CloseButton.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBack);
		LeanTween.scale(this.RequestForm.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.15f);
		this.isReady = true;
	}

	string GetLocalizedReportTypeString(ReportType type)
	{
		switch(type)
		{
		case ReportType.issue: return Localization.Utils.GetString(220);
		case ReportType.improvement: return Localization.Utils.GetString(221);
		case ReportType.other: return Localization.Utils.GetString(222);
		case ReportType.crash: return Localization.Utils.GetString(223);
		case ReportType.story: return Localization.Utils.GetString(224);
		// bug and any value not listed share the last string.
		case ReportType.bug:
		default: 
			return Localization.Utils.GetString(225);
		}
	}

	void AddSupportType(ReportType type)
	{
		GameObject obj = Instantiate(this.Template_SupportType);
		obj.SetActive(true);
		Transform t = obj.transform;
		t.SetParent(Template_SupportType.transform.parent);
		t.localPosition = Template_SupportType.transform.localPosition;
		t.localScale = Vector3.one;
		t.localRotation	= Quaternion.identity;

		obj.SetId((int)type);
		obj.GetComponentInChildren<UnityEngine.UI.Text>().text = this.GetLocalizedReportTypeString(type);
	}

	public void ChangeReportTypePressed()
	{
		this.DropdownOptions.SetActive(true);
	}

	public void ReportTypeSelected(GameObject obj)
	{
		this.selectedReportType = (ReportType)obj.GetId();
		this.SelectedType.text = this.GetLocalizedReportTypeString(this.selectedReportType);
		this.DropdownOptions.SetActive(false);
	}

	public void ClosedPressed()
	{
		if (!this.isReady)
			return;

		this.isReady = false;
		this.StartCoroutine(Exit_Routine());
	}

	public void SubmitPressed()
	{
		if (!this.isReady)
			return;

		// Do not submit if the content is not at least 2 chars long
		if (RequestContent.text.Length <= 1)
			return;

		// isReady stays false through the whole submission and only OnReportSubmitted sets it
		// back, so close and submit taps are ignored until the result is shown.
		this.isReady = false;
		this.StartCoroutine(Submit_Routine());
	}

	IEnumerator Submit_Routine()
	{
		LeanTween.scale(this.RequestForm.gameObject, new Vector3(1,0,1), 0.15f).setEase(LeanTweenType.easeOutQuad);	
		yield return new WaitForSeconds(0.15f);
		this.RequestForm.gameObject.SetActive(false);

		this.RequestSubmitted.gameObject.SetActive(true);
		// Set to submitting
		this.SubmittedText.text =  Localization.Utils.GetString(226);
		this.SubmittedSubtext.text = Localization.Utils.GetString(227);
		LeanTween.scale(this.RequestSubmitted.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad);			
		yield return new WaitForSeconds(0.5f);

		Reports.Submit( this.selectedReportType, 
			            this.RequestContent.text,
						this.RequestEmail.text,
						this.OnReportSubmitted );

	}

	IEnumerator Exit_Routine()
	{
		// All three parts collapse at once, and the destroy waits for the 0.15 second tweens.
		LeanTween.scale(this.CloseButton.gameObject, Vector3.zero, 0.15f).setEase(LeanTweenType.easeOutQuad );
		LeanTween.scale(this.RequestForm.gameObject, new Vector3(1,0,1), 0.15f).setEase(LeanTweenType.easeOutQuad );
		LeanTween.scale(this.RequestSubmitted.gameObject, new Vector3(1,0,1), 0.15f).setEase(LeanTweenType.easeOutQuad );
		yield return new WaitForSeconds(0.15f);

		if(Modal_Support.onDismissed != null)
			Modal_Support.onDismissed();
		
		GameObject.Destroy(this.gameObject);
	}

	void OnReportSubmitted(bool success)
	{
		if (success)
		{
			this.SubmittedText.text = Localization.Utils.GetString(228);
			this.SubmittedSubtext.text = Localization.Utils.GetString(229);
		}
		else
		{
			this.SubmittedText.text = Localization.Utils.GetString(230);
			this.SubmittedSubtext.text = Localization.Utils.GetString(231);
		}

		LeanTween.punchScale(this.SubmittedText.gameObject, 1f, 1f);
		LeanTween.punchScale(this.SubmittedSubtext.gameObject, 1f, 1f);

		// Input opens again after both success and failure, so the player can close the modal.
		this.isReady = true;
		
	}

}
