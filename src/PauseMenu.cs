using UnityEngine;

/// <summary>
/// The in-level pause menu. What was bought from it counts for the level it was bought in, so the
/// level script clears it when the level unloads (ResetPurchases).
/// Crystals bought in the store (CritterEscape.PlayerCrystalsPurchased) are kept.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	/// <summary>Items bought from the pause menu for the current level.</summary>
	public static int LevelPurchases;

	public static void ResetPurchases()
	{
		LevelPurchases = 0;
	}
}
