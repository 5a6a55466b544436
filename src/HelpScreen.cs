/// <summary>
/// The first-play help flow: true until the intro cut-scene has been shown once in this run
/// (StartMenu plays the intro while it is true; CutsceneManager clears it).
/// </summary>
public class HelpScreen
{
	public static bool IsFirstPlay = true;
}
