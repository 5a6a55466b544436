using UnityEngine;

/// <summary>
/// Base of the level's pickups (power-ups, crystals, tacos, presents). On its first frame a pickup
/// is initialized (OnInitialized: subclasses add themselves to the level's totals); whenever a
/// collider enters its trigger, OnActivate is called with that collider's object, and the subclass
/// checks whether it is the critter, applies its effect and destroys itself.
/// </summary>
public class CEPickup : MonoBehaviour
{
	public Transform CachedTransform;

	void Awake()
	{
		CachedTransform = transform;
	}

	void Start()
	{
		OnInitialized();
	}

	void OnTriggerEnter(Collider other)
	{
		OnActivate(other.gameObject);
	}

	/// <summary>Called once, on the pickup's first frame.</summary>
	public virtual void OnInitialized() { }

	/// <summary>Called when source (any object, not only the critter) touches the pickup.</summary>
	public virtual void OnActivate(GameObject source) { }
}
