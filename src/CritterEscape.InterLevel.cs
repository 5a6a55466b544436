/// <summary>
/// The member of CritterEscape typed by InterLevelController (set in its Start, read by PostBonusMenu for its sounds).
/// </summary>
public static partial class CritterEscape
{
	public static InterLevelController InterLevelControl;
}
