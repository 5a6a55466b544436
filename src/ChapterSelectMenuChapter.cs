/*
 * Shows one chapter card as locked or unlocked and plays the unlock sequence after a purchase.
 * Awake picks the panel from Player.ChapterUnlocked. OnPurchaseCompleted blocks the parent menu's
 * taps through ChapterSelectMenu.instance, then Unlock runs a coroutine that shakes the card,
 * removes the chains and lock, records the unlock with Player.UnlockChapter and Player.Save, swaps
 * in the unlocked panel with its star count, and finally calls the completion handler, which
 * re-enables the menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ChapterSelectMenuChapter : MonoBehaviour
{
	public int ChapterId = 0;

	public Text Text_Stars = null;

	public Image		Chain_Left = null;
	public Image		Chain_Right = null;
	public Image		Lock = null;
	public Image		Locked_Overlay = null;

	public GameObject	PurchaseButton = null;

	public GameObject	UnlockedPanel = null;
	public GameObject	LockedPanel = null;

	/// <summary>
	/// Set when the coroutine starts, so a second Unlock call skips the animation and only invokes
	/// its handler.
	/// </summary>
	private bool animated = false;

	void Awake()
	{
		if ( Player.ChapterUnlocked( ChapterId) )
		{
			if ( LockedPanel != null )
				LockedPanel.SetActive( false);
			UnlockedPanel.SetActive( true);

			Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter( ChapterId), Player.StarsAvailableForChapter( ChapterId));
		}
		else
		{
			if ( LockedPanel != null )
				LockedPanel.SetActive( true);
			UnlockedPanel.SetActive( false);
		}
	}

	public void OnPurchaseCompleted(Product product)
	{
		if ( ChapterSelectMenu.instance != null )
			ChapterSelectMenu.instance.isReady = false;
		
		Debug.LogFormat("Purchase completed for product [{0}]!", product.metadata.localizedTitle);
		// Menu taps come back only once the whole unlock animation has finished.
		Unlock( () => { ChapterSelectMenu.instance.isReady = true; });
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.LogFormat("Purchase failed for product [{0}] with reason [{1}]", product.metadata.localizedTitle, reason.ToString());
	}

	public void Unlock( Action completionHandler)
	{
		if ( animated == false)
			StartCoroutine( Unlock_routine( completionHandler));
		else if ( completionHandler != null )
			completionHandler();
	}

	private IEnumerator Unlock_routine( Action completionHandler)
	{
		animated = true;

		LeanTween.shakePosition( gameObject, 3, 1, false);

		// The staggered waits let the tweens overlap; they add up to 0.5 + 0.2 + 0.3 + 0.3 + 0.5 +
		// 0.3 = 2.1 seconds before the handler runs.
		yield return new WaitForSeconds( 0.5f);

		LeanTween.scale( PurchaseButton, Vector3.zero, 0.3f).setEase( LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds( 0.2f);

		LeanTween.scaleX( Chain_Left.gameObject, 0, 1.0f).setEase( LeanTweenType.easeOutElastic);
		LeanTween.scaleX( Chain_Right.gameObject, 0, 1.0f).setEase( LeanTweenType.easeOutElastic);

		yield return new WaitForSeconds( 0.3f);

		LeanTween.shakePosition( Lock.gameObject, 5, 0.3f, false);

		yield return new WaitForSeconds( 0.3f);

		LeanTween.alpha( Locked_Overlay.gameObject, 0, 0.3f).setEase( LeanTweenType.easeOutQuad);
		LeanTween.alpha( Lock.gameObject, 0, 0.5f).setEase( LeanTweenType.easeOutQuad);

		LeanTween.scale( Locked_Overlay.gameObject, Vector3.one * 3, 0.3f).setEase( LeanTweenType.easeOutQuad);
		LeanTween.scale( Lock.gameObject, Vector3.one * 3, 0.5f).setEase( LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds( 0.5f);

		// The unlock is saved only after the animation, so if the object is destroyed
		// mid-sequence, the coroutine stops and the chapter is not recorded.
		Player.UnlockChapter( ChapterId);
		Player.Save();

		LockedPanel.SetActive( false);
		UnlockedPanel.SetActive( true);

		Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter( ChapterId), Player.StarsAvailableForChapter( ChapterId));

		// The unlocked panel pops in from zero scale with an overshoot ease.
		LeanTween.scale( UnlockedPanel, Vector3.one, 0.3f).setFrom( Vector3.zero).setEase( LeanTweenType.easeOutBack);

		yield return new WaitForSeconds( 0.3f);
		
		if ( completionHandler != null )
			completionHandler();
	}
}
