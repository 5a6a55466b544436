using UnityEngine;

/// <summary>
/// The members of CritterEscape typed by gameplay classes (LevelScript, InterLevelController); compiled once those classes are.
/// </summary>
public static partial class CritterEscape
{
	public static LevelScript ActiveLevelScript;

	public static InterLevelController InterLevelControl;

	/// <summary>After the first control choice the level goes on as LevelScript does when it was already made.</summary>
	static partial void OnControlSelectionDone()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
		DisplayMenu("PrologueHUD");
	}
}
