using System.Collections;
using UnityEngine;

/// <summary>
/// A crystal thrown out of a present (Pickup_Present.Explode): StartDelay keeps it from being taken
/// while it flies out; afterwards the critter's touch earns it (CritterEscape.PlayerCrystalsEarned).
/// </summary>
public class Pickup_TacoR : CEPickup
{
	/// <summary>Seconds after StartDelay before the crystal can be taken.</summary>
	public float Delay = 1f;

	bool waiting;
	bool taken;

	public void StartDelay()
	{
		StartCoroutine(DelayRoutine());
	}

	IEnumerator DelayRoutine()
	{
		waiting = true;
		yield return new WaitForSeconds(Delay);
		waiting = false;
	}

	public override void OnActivate(GameObject source)
	{
		if (waiting || taken) return;
		base.OnActivate(source);
		if (source.GetComponent<CEPlayer>() == null) return;
		taken = true;
		CritterEscape.PlayerCrystalsEarned++;
		Destroy(gameObject);
	}
}
