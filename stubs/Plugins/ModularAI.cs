// Stands in for ModularAI, the outside AI plug-in whose unit base the game's characters derive from
// (CECharacter : REUnit). A small working replacement of only the members the game calls or
// overrides: a MonoBehaviour unit that caches its transform and CharacterController, runs its AI
// routine at a set interval, walks toward a destination and turns toward it, keeps a faction, and
// calls the overridable hooks (initialized, per frame, AI tick, waypoint and destination reached,
// stat modified, death, destroyed). There is no navigation mesh here: a destination is walked to in
// a straight line, as one waypoint. REUnit is in the global namespace (HUDEnemyPointer names it
// without `using ModularAI`); REGame, the plug-in's layer settings, is in namespace ModularAI.
using UnityEngine;

/// <summary>
/// The plug-in's unit: one character that thinks every AI interval and moves toward its
/// destination every frame.
/// </summary>
public class REUnit : MonoBehaviour
{
	public Transform CachedTransform;
	public CharacterController CC;

	/// <summary>Units per second at SpeedMod 1.</summary>
	public float Speed = 10f;
	/// <summary>Share of Speed the unit moves at (0 stands still).</summary>
	public float SpeedMod = 1f;
	/// <summary>Degrees per second TurnTowardPoint turns at.</summary>
	public float TurnSpeed = 720f;
	/// <summary>Within this flat distance of the destination the unit counts as arrived.</summary>
	public float ArrivalDistance = 0.5f;

	/// <summary>Whether SetDestination plans a route (here: one straight waypoint) or aims straight.</summary>
	public bool PathingEnabled = true;
	public bool RotatesTowardDestination = true;
	/// <summary>True once the destination is reached (or when SetDestination is given a point already reached).</summary>
	public bool AtDestination = true;
	/// <summary>True while the unit did not move this frame (arrived, stopped or stuck).</summary>
	public bool IsIdle = true;
	/// <summary>Units far from the action sleep (no AI tick, no movement) unless this is set.</summary>
	public bool IgnoreSleepTimer;

	protected Vector3 Destination;
	protected string Faction;

	float aiInterval = -1f;
	float aiTimer;
	bool initialized;

	void Awake()
	{
		CachedTransform = transform;
		CC = GetComponent<CharacterController>();
		Destination = CachedTransform.position;
	}

	void Start()
	{
		initialized = true;
		Destination = CachedTransform.position;
		OnInitialized();
	}

	void Update()
	{
		if (!initialized) return;

		OnEnterFrame();

		if (IsAsleep()) return;

		if (aiInterval >= 0f)
		{
			aiTimer += Time.deltaTime;
			if (aiTimer >= aiInterval)
			{
				aiTimer = 0f;
				OnAITick();
			}
		}

		Vector3 before = CachedTransform.position;
		if (!AtDestination && CanMove())
		{
			if (FlatDistance(Destination) <= ArrivalDistance)
			{
				Arrive();
			}
			else
			{
				AdvanceTowardPoint(Destination);
				// A step at least as long as what is left would overshoot next frame: arrived.
				float moved = FlatDistance(before);
				if (FlatDistance(Destination) <= Mathf.Max(ArrivalDistance, moved)) Arrive();
			}
		}
		IsIdle = AtDestination || (CachedTransform.position - before).sqrMagnitude < 1e-8f;
	}

	void OnDestroy()
	{
		OnDestroyed();
	}

	void Arrive()
	{
		AtDestination = true;
		OnWaypointReached();
		OnDestinationReached();
	}

	float FlatDistance(Vector3 point)
	{
		Vector3 d = point - CachedTransform.position;
		d.y = 0f;
		return d.magnitude;
	}

	/// <summary>Runs OnAITick every interval seconds of game time (0 or less: every frame).</summary>
	public void ActivateAI(float interval)
	{
		aiInterval = Mathf.Max(0f, interval);
		aiTimer = 0f;
	}

	public void SetFaction(string faction)
	{
		Faction = faction;
	}

	/// <summary>Sets where the unit walks to; AtDestination tells at once whether it is already there.</summary>
	public void SetDestination(Vector3 destination)
	{
		Destination = destination;
		AtDestination = FlatDistance(destination) <= ArrivalDistance;
	}

	/// <summary>Turns (yaw only) toward the point at TurnSpeed.</summary>
	public void TurnTowardPoint(Vector3 point)
	{
		Vector3 d = point - CachedTransform.position;
		d.y = 0f;
		if (d.sqrMagnitude < 1e-8f) return;
		CachedTransform.rotation = Quaternion.RotateTowards(CachedTransform.rotation, Quaternion.LookRotation(d), TurnSpeed * Time.deltaTime);
	}

	/// <summary>Faces the point at once (yaw only).</summary>
	public void FacePoint(Vector3 point)
	{
		Vector3 d = point - CachedTransform.position;
		d.y = 0f;
		if (d.sqrMagnitude < 1e-8f) return;
		CachedTransform.rotation = Quaternion.LookRotation(d);
	}

	/// <summary>Whether the unit skips its AI tick and movement this frame.</summary>
	protected virtual bool IsAsleep() { return false; }

	/// <summary>Whether the unit may walk this frame.</summary>
	protected virtual bool CanMove() { return true; }

	/// <summary>Called once, on the unit's first frame.</summary>
	public virtual void OnInitialized() { }

	/// <summary>Called every frame before the AI tick and the movement.</summary>
	public virtual void OnEnterFrame() { }

	/// <summary>Called every AI interval (see ActivateAI).</summary>
	public virtual void OnAITick() { }

	public virtual void OnWaypointReached() { }

	public virtual void OnDestinationReached() { }

	/// <summary>Called when one of the unit's stats changes by byAmount.</summary>
	public virtual void OnStatModified(string theStat, float byAmount) { }

	/// <summary>Called when the unit's object is destroyed.</summary>
	public virtual void OnDestroyed() { }

	/// <summary>The unit stops thinking and walking.</summary>
	public virtual void Die()
	{
		aiInterval = -1f;
		AtDestination = true;
	}

	/// <summary>Moves one frame's step toward the point (flat), through the CharacterController when there is one.</summary>
	public virtual void AdvanceTowardPoint(Vector3 thePosition)
	{
		Vector3 d = thePosition - CachedTransform.position;
		d.y = 0f;
		d.Normalize();
		if (RotatesTowardDestination) TurnTowardPoint(thePosition);
		Vector3 step = d * Speed * SpeedMod * Time.deltaTime;
		if (CC) CC.Move(step);
		else CachedTransform.position += step;
	}
}

namespace ModularAI
{
	/// <summary>The plug-in's game settings: the physics layers its units test against.</summary>
	public static class REGame
	{
		/// <summary>Layer of the walkable ground and walls units collide with.</summary>
		public static int CollisionLayer = 8;
		/// <summary>Layer of the level's static scenery.</summary>
		public static int StaticObjectsLayer = 9;
	}
}
