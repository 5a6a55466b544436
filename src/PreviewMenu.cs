/*
 * Shows a full-screen preview card for a challenge, enemy, powerup, obstacle or test, at most once
 * per preview id. Show checks that no preview is open and that the id has no stored "pv" pref,
 * then keeps the data and dismiss handler in static fields and loads the prefab. OnAwake reads
 * those fields to fill the card and moves its parts offscreen. Start brings the parts in and
 * unlocks tapping after about 2.25 seconds, and OnTapped plays Exit, which marks the id as seen,
 * runs the handler and resumes gameplay. Gameplay stays paused from OnAwake until Exit finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;

public class PreviewMenu : BaseMenu {

	public LocalizedText Preview_Type;
	public LocalizedText Preview_Title;
	public LocalizedText Preview_Description;
	public Text TapToContinue;
	public RawImage Preview_BG;
	public RawImage Preview_Image;
	public GameObject ContentPanel;
	public GameObject Border_Top;
	public GameObject Border_Bottom;

	public enum PreviewTypes
	{
		Challenge,
		Enemy,
		Powerup,
		Obstacle,
		Test
	}
	
	bool isReady = false;
	static PreviewMetadata cachedData;
	static System.Action onDismissed;
	static PreviewMenu instance;

	public static void Show(PreviewTypes type, int title, int description, string image, Action onDismissedHandler = null)
	{
		// Every preview built here has Id 0, so all of them share the key "pv0". Once one of them
		// has been dismissed, later calls through this overload only run the handler.
		Show(new PreviewMetadata()
		  {
			 Description = description,
			 Graphic = image,
			 Id = 0,
			 Name = title,
			 Type = (int)type
		  }, onDismissedHandler);
	}

	public static void Show(PreviewMetadata data, Action onDismissedHandler = null)
	{ 
		// A call made while a preview is showing is dropped, and its handler is never run. A
		// destroyed instance compares equal to null in Unity, so this check clears once Exit
		// destroys the object.
		if (instance != null)
		{
			Debug.LogFormat("Cannot display a new preview until old preview completes");
			return;
		}

		// If data is null, nothing can be done here
		if (data == null)
		{ 
			Debug.LogFormat("Cannot display preview because data is null");
			return;
		}


		// An already-seen preview is skipped, but the handler still runs so the caller's flow
		// continues.
		if (PlayerPrefs.HasKey("pv" + data.Id))
		{
			if (onDismissedHandler != null)
				onDismissedHandler();

			return;
		}
			

		onDismissed = onDismissedHandler;
		cachedData = data;

		Instantiate(Resources.Load<GameObject>("UI/PreviewMenu"));
	}		

	protected override void OnAwake()
	{
		instance = this;
		CritterEscape.GameplayActive = false;

		// Load the preview data
		int header = 0;
		// A Type that is no PreviewTypes value leaves header at 0.
		switch(cachedData.Type)
		{
		case (int)PreviewTypes.Challenge: header = 166; break;
		case (int)PreviewTypes.Enemy: header = 167; break;
		case (int)PreviewTypes.Powerup: header = 168; break;
		case (int)PreviewTypes.Obstacle: header = 169; break;
		case (int)PreviewTypes.Test: header = 170; break;
		}
		this.Preview_Type.SetSource(header);
		this.Preview_Title.SetSource(cachedData.Name);
		this.Preview_Description.SetSource(cachedData.Description);
		this.Preview_Image.texture = Resources.Load<Texture2D>(string.Format("Images/{0}",cachedData.Graphic));
		this.Preview_Image.SetNativeSize();

		// Each part is pushed offscreen by the same amount that Start later subtracts or adds, so
		// it lands back on its layout position. For example, a border at y 0 goes to 300 here and
		// tweens to 300 - 300 = 0.
		Border_Top.transform.localPosition += (Vector3.up * 300);
		Border_Bottom.transform.localPosition -= (Vector3.up * 300);
		ContentPanel.transform.localPosition += (Vector3.right * 1400);
		Preview_BG.SetAlpha(0f);
		Preview_Type.text.SetAlpha(0f,true);
		TapToContinue.SetAlpha(0f);
	}

	IEnumerator Start()
	{	
		// The title and bg fly in, then the content slides in
		LeanTween.alpha(this.Preview_BG.gameObject, 0.5f, 0.25f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.moveLocalY(Border_Top.gameObject, Border_Top.transform.localPosition.y - 300, 0.25f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.moveLocalY(Border_Bottom.gameObject, Border_Bottom.transform.localPosition.y + 300, 0.25f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.25f);

		LeanTween.moveLocalX(ContentPanel.gameObject,ContentPanel.transform.localPosition.x - 1400, 1f).setEase(LeanTweenType.easeOutElastic);
		LeanTween.scale(this.Preview_Type.gameObject,Vector3.one,0.5f).setFrom(Vector3.one * 3f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.value(this.Preview_Type.gameObject, (float v)=>{ 
			this.Preview_Type.text.SetAlpha(v,true);
		}, 0f, 1f, 0.25f);

		yield return new WaitForSeconds(1.5f);

		LeanTween.punchScale(this.TapToContinue.gameObject,1f,0.5f);
		LeanTween.alpha(this.TapToContinue.gameObject, 1f, 0.25f);

		yield return new WaitForSeconds(0.5f);

		this.isReady = true;
	}

	IEnumerator Exit()
	{
		LeanTween.alpha(this.Preview_BG.gameObject, 0f, 0.25f).setEase(LeanTweenType.easeInQuad);
		LeanTween.moveLocalY(Preview_Type.gameObject, Preview_Type.transform.localPosition.y + 300, 0.25f).setEase(LeanTweenType.easeInBack);

		LeanTween.moveLocalY(Border_Top.gameObject, Border_Top.transform.localPosition.y + 300, 0.25f).setEase(LeanTweenType.easeInQuad);
		LeanTween.moveLocalY(Border_Bottom.gameObject, Border_Bottom.transform.localPosition.y - 300, 0.25f).setEase(LeanTweenType.easeInQuad);
		LeanTween.moveLocalY(TapToContinue.gameObject, TapToContinue.transform.localPosition.y - 300, 0.25f).setEase(LeanTweenType.easeInBack);

		// The content keeps sliding left, so it leaves on the side opposite from where it entered.
		LeanTween.moveLocalX(ContentPanel.gameObject,ContentPanel.transform.localPosition.x - 1400, 0.5f).setEase(LeanTweenType.easeInBack);

		yield return new WaitForSeconds(0.5f);

		// This modal will only be shown once!
		PlayerPrefs.SetInt("pv" + cachedData.Id , 1);

		if (PreviewMenu.onDismissed != null)
			PreviewMenu.onDismissed();

		CritterEscape.GameplayActive = true;
		GameObject.Destroy(this.gameObject);
	}

	public void OnTapped()
	{
		if (!isReady)
			return;

		this.isReady = false;
		StartCoroutine(Exit());
	}

}
