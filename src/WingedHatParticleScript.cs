using UnityEngine;

/// <summary>
/// The particle effect on the winged hat. Owner is the critter wearing the hat (set by
/// CEPlayer.ActivateHat); the hat sits under the critter, so the effect moves and goes away with it.
/// </summary>
public class WingedHatParticleScript : MonoBehaviour
{
	public Transform Owner;
}
