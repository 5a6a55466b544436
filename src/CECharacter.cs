using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's characters (the critter, CEPlayer, and the captors that chase it), on the
/// ModularAI unit: who is chasing it, whether it died or is stunned, run speed for its clips,
/// renderer switching, and sleep when far from the critter (CritterEscape.SleepDistance).
/// </summary>
public class CECharacter : REUnit
{
	/// <summary>Characters currently chasing this one; a chaser adds itself and may be destroyed while listed.</summary>
	public List<CECharacter> Assailants = new List<CECharacter>();

	public bool HasDied = false;
	public bool Stunned = false;

	/// <summary>The speed at which the run clip plays at normal speed.</summary>
	public float RunSpeed = 10f;

	/// <summary>When true the character plays "run" and "idle" on its Animation by itself; CEPlayer drives its own clips.</summary>
	public bool ObeysAnimationStates = true;

	/// <summary>A character that died or is stunned takes no orders and does not walk.</summary>
	public bool Encumbered()
	{
		return HasDied || Stunned;
	}

	public void DisableRenderers(Renderer[] renderers)
	{
		SetRenderers(renderers, false);
	}

	public void EnableRenderers(Renderer[] renderers)
	{
		SetRenderers(renderers, true);
	}

	static void SetRenderers(Renderer[] renderers, bool enabled)
	{
		// The array may be missing (no helmet) and may hold renderers of destroyed objects.
		if (renderers == null) return;
		foreach (Renderer r in renderers)
		{
			if (r != null) r.enabled = enabled;
		}
	}

	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
		if (ObeysAnimationStates && !HasDied)
		{
			Animation anim = GetComponent<Animation>();
			if (anim != null) anim.CrossFade(IsIdle ? "idle" : "run", 0.15f);
		}
	}

	public override void Die()
	{
		HasDied = true;
		base.Die();
	}

	/// <summary>
	/// Every character but the critter sleeps while farther from the critter than SleepDistance
	/// (compared with the squared distance, as LevelScript sets 2700).
	/// </summary>
	protected override bool IsAsleep()
	{
		if (IgnoreSleepTimer || CritterEscape.SleepDistance <= 0f) return false;
		CEPlayer critter = CritterEscape.Player;
		if (critter == null || critter == this) return false;
		return (CachedTransform.position - critter.CachedTransform.position).sqrMagnitude > CritterEscape.SleepDistance;
	}

	protected override bool CanMove()
	{
		return !Encumbered();
	}
}
