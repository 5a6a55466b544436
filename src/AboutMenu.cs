/*
 * Handles the about screen's buttons: most open external pages in the browser, Back returns to the
 * UI_Main scene, and the support button shows a support modal. The isReady flag ignores further
 * taps while a scene load or the modal is pending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AboutMenu : BaseMenu
{
	/// <summary>
	/// Back clears this for good since the scene unloads; the support modal's close callback sets
	/// it true again.
	/// </summary>
	private bool isReady = true;

	public AboutMenu()
	{

	}

	public void OnButtonTapped_Back()
	{
		if ( isReady == false)
			return;
		
		isReady = false;

		SceneManager.LoadScene("UI_Main");

	}

	public void OnButtonTapped_Twitter()
	{
		Application.OpenURL("http://www.game-site.example/twitter.php");
	}

	public void OnButtonTapped_Facebook()
	{
		Application.OpenURL("http://www.game-site.example/facebook.php");
	}
	public void OnButtonTapped_Youtube()
	{
		Application.OpenURL("http://www.game-site.example/youtube.php");
	}
	public void OnButtonTapped_PrivacyPolicy()
	{
		Application.OpenURL("http://www.studio.example/privacypolicy.html");
	}

	public void OnButtonTapped_SupportRequest ()
	{
		if ( isReady == false)
			return;

		isReady = false;
		
		Modal_Support.Show(() => {
			isReady = true;
		});
	}
	public void OnButtonTapped_Selrolin()
	{
		Application.OpenURL("http://www.studio.example/");
	}
}
