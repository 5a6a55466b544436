/// <summary>
/// The control-scheme choice shown before the first level. The old screens name it SelectController;
/// the game shows that choice as Modal_Prologue_ControlSelect (CritterEscape.DisplayMenu
/// "SelectController" opens it), so its state is read from there.
/// </summary>
public static class SelectController
{
	/// <summary>True while the control choice is on screen; the critter ignores drawn paths meanwhile.</summary>
	public static bool ControlSelectionActive
	{
		get { return Modal_Prologue_ControlSelect.instance != null; }
	}
}
