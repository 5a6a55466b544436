using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hidden crystal: drawn only while the critter wears the crystal goggles. The HUD switches the
/// goggle effect on once its goggle overlay fades in (CrystalGogglesActivated) and off when it
/// closes (CrystalGogglesDeactivated).
/// </summary>
public class Pickup_TacoG : CEPickup
{
	static readonly List<Pickup_TacoG> crystals = new List<Pickup_TacoG>();
	static bool gogglesActive;

	public override void OnInitialized()
	{
		base.OnInitialized();
		crystals.Add(this);
		SetVisible(gogglesActive);
	}

	/// <summary>The critter takes the hidden crystal: the level's crystal is found and the HUD shows it.</summary>
	public override void OnActivate(GameObject source)
	{
		base.OnActivate(source);
		if (source.GetComponent<CEPlayer>() == null) return;
		CritterEscape.FoundHiddenItem = true;
		HUD.FoundCrystal();
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		crystals.Remove(this);
	}

	public static void CrystalGogglesActivated()
	{
		gogglesActive = true;
		foreach (Pickup_TacoG crystal in crystals) crystal.SetVisible(true);
	}

	public static void CrystalGogglesDeactivated()
	{
		gogglesActive = false;
		foreach (Pickup_TacoG crystal in crystals) crystal.SetVisible(false);
	}

	void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.enabled = visible;
	}
}
