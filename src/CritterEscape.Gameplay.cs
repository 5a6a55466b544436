using UnityEngine;

/// <summary>
/// The members of CritterEscape typed by gameplay classes (CEPlayer, LevelScript, LineDrawer,
/// CameraController, InterLevelController); compiled once those classes are.
/// </summary>
public static partial class CritterEscape
{
	/// <summary>The critter in the level; kept by Player.Object.</summary>
	public static CEPlayer Player
	{
		get { return global::Player.Object; }
		set { global::Player.Object = value; }
	}

	public static LevelScript ActiveLevelScript;

	public static LineDrawer ActiveLineDrawer;

	public static CameraController CameraController;

	public static InterLevelController InterLevelControl;

	/// <summary>After the first control choice the level goes on as LevelScript does when it was already made.</summary>
	static partial void OnControlSelectionDone()
	{
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
		DisplayMenu("PrologueHUD");
	}
}
