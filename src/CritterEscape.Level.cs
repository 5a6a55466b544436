/// <summary>
/// The level script's part of a level's end (see CritterEscape.Play.cs): it logs the result and
/// unloads the level (theme, alarm, fail count).
/// </summary>
public static partial class CritterEscape
{
	static partial void OnLevelFailed()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.OnLevelFailed();
		ActiveLevelScript.OnLevelUnload();
	}

	static partial void OnLevelCompleted()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.OnLevelComplete();
		ActiveLevelScript.OnLevelUnload();
	}
}
