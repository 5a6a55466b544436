// Part of the engine stand-in (stands in for UnityEngine physics, kept plain): colliders by bounds, trigger contacts, raycasts, CharacterController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
		public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		bool enabledFlag = true;
		public bool isTrigger { get; set; }
		/// <summary>World-space axis-aligned bounds.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return enabledFlag && !isDestroyed && gameObject.activeInHierarchy; } }

		/// <summary>Axis-aligned box around a local box, through the transform.</summary>
		protected Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = localSize * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(localCenter), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
		protected float MaxScale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds { get { float r = radius * MaxScale; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public override Bounds bounds { get { return WorldBox(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); } }

		/// <summary>Moves the transform by motion (no blocking geometry in the stand-in).</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			// Every move that is not upward counts as grounded, even in midair, while Unity's
			// CharacterController reports grounded only after the capsule touched something below
			// it.
			isGrounded = motion.y <= 0f;
			collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
			return collisionFlags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			// The velocity changes at once inside the call, while Unity applies added forces at
			// the next physics step.
			switch (mode)
			{
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force / mass * Time.fixedDeltaTime; break;
			}
		}
	}

	public static class Physics
	{
		public static bool queriesHitTriggers { get; set; } = true;

		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static Collider[] LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in EngineHost.AllActiveObjects())
				foreach (Component c in g.components) { Collider col = c as Collider; if (col != null && col.Live) list.Add(col); }
			return list.ToArray();
		}

		internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
		{
			Vector3 p = ray.GetPoint(d);
			Bounds b = c.bounds;
			Vector3 local = p - b.center, ext = b.extents, n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float r = ext[i] > 0f ? Mathf.Abs(local[i]) / ext[i] : 1f;
				if (r > best) { best = r; n = Vector3.zero; n[i] = Mathf.Sign(local[i]); }
			}
			return new RaycastHit { point = p, distance = d, normal = n };
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && !queriesHitTriggers) continue;
				if (c.bounds.Contains(ray.origin)) continue; // like the engine, a ray starting inside a collider does not hit it
				float d;
				// Hits are tested against the axis-aligned bounds, not the collider's real shape
				// as in Unity, so a sphere is hit like its enclosing box.
				if (c.bounds.IntersectRay(ray, out d) && d <= maxDistance) hits.Add(MakeHit(c, ray, d));
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>Raises OnTriggerEnter once when a trigger starts overlapping another collider and OnTriggerExit when it stops.</summary>
		internal static void StepTriggers()
		{
			Collider[] cols = LiveColliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					Collider a = cols[i], b = cols[j];
					// Only one trigger is needed here; Unity also wants a Rigidbody on one of the
					// two colliders before it sends trigger messages, and it compares real shapes,
					// not bounds.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (a.bounds.Intersects(b.bounds)) now.Add(Key(a, b));
				}
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToArray())
			{
				touching.Add(pair);
				Notify(pair, "OnTriggerEnter");
			}
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
			{
				touching.Remove(pair);
				Notify(pair, "OnTriggerExit");
			}
		}
		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }
		static void Notify((Collider a, Collider b) pair, string message)
		{
			if (pair.a.gameObject != null && !pair.a.gameObject.isDestroyed)
				pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
			if (pair.b.gameObject != null && !pair.b.gameObject.isDestroyed)
				pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
		}
		internal static void Forget(GameObject go)
		{
			touching.RemoveWhere(p => p.Item1.gameObject == (object)go || p.Item2.gameObject == (object)go);
		}
		internal static void Clear() { touching.Clear(); }
	}
}
