using UnityEngine;

/// <summary>
/// The HUD's crystal-goggles flag, kept apart from HUD.cs: the critter sets it when it wears the
/// goggles hat (CEPlayer.ActivateHat / DeactivateHat) and the HUD shows the goggles overlay while it
/// is set. HUD.cs joins this class once the sprite GUI layer it draws with is in the build.
/// </summary>
public partial class HUD : MonoBehaviour
{
	public static bool CrystalGogglesActive = false;
}
