using UnityEngine;

/// <summary>
/// The footprint effect of the ghost power-up (prefab Effects/StealthFootprints): created without a
/// parent, it follows its owner's feet and goes away with the owner.
/// </summary>
public class StealthFootprints : MonoBehaviour
{
	public GameObject Owner;

	void LateUpdate()
	{
		if (Owner == null)
		{
			Destroy(gameObject);
			return;
		}
		transform.position = Owner.transform.position;
	}
}
