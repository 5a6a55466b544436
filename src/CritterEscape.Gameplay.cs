using UnityEngine;

/// <summary>
/// The members of CritterEscape typed by gameplay classes (LevelScript; InterLevelControl is in CritterEscape.InterLevel.cs); compiled once LevelScript is.
/// </summary>
public static partial class CritterEscape
{
	public static LevelScript ActiveLevelScript;

	/// <summary>After the first control choice the level goes on as LevelScript does when it was already made.</summary>
	static partial void OnControlSelectionDone()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
		DisplayMenu("PrologueHUD");
	}
}
