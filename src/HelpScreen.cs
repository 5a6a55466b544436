/// <summary>
/// The first-play help flow: true until the intro cut-scene has been shown once ("MC1" in the
/// PreviewLabs prefs, which CutsceneManager saves; StartMenu plays the intro while it is true).
/// </summary>
public class HelpScreen
{
	public static bool IsFirstPlay
	{
		get { return PreviewLabs.PlayerPrefs.GetInt("MC1") == 0; }
		set { PreviewLabs.PlayerPrefs.SetInt("MC1", value ? 0 : 1); }
	}
}
