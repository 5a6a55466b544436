using UnityEngine;

/// <summary>
/// The prologue's HUD, which shows tooltips over the training level. A taken prologue crystal
/// hides the tooltip on show (Pickup_RedCrystal).
/// </summary>
public class PrologueHUD : MonoBehaviour
{
	/// <summary>The tooltip sprite on show, or null.</summary>
	public static Sprite ActiveTooltip;

	public static void DisableActiveTooltip()
	{
		if (ActiveTooltip == null) return;
		ActiveTooltip.Alpha = 0f;
		ActiveTooltip = null;
	}
}
