// Part of the engine stand-in (stands in for UnityEngine.Transform and RectTransform): parent/child hierarchy and its math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentRef;
		internal readonly List<Transform> ChildList = new List<Transform>();

		protected internal Transform() { }

		internal void CopyLocalFrom(Transform other) { localPos = other.localPos; localRot = other.localRot; localScl = other.localScl; }
		internal void TakeHierarchyFrom(Transform old)
		{
			foreach (Transform c in old.ChildList) { c.parentRef = this; ChildList.Add(c); }
			old.ChildList.Clear();
			if (old.parentRef != null) { int i = old.parentRef.ChildList.IndexOf(old); old.parentRef.ChildList[i] = this; parentRef = old.parentRef; }
		}
		internal void SetParentRaw(Transform p)
		{
			if (parentRef != null) parentRef.ChildList.Remove(this);
			parentRef = p;
			if (p != null) p.ChildList.Add(this);
		}

		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; hasChanged = true; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value.normalized; hasChanged = true; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
			set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the local scales down the chain axis by axis and ignores parent rotation,
		/// whereas Unity derives lossyScale from the world matrix, so the two differ under a
		/// rotated parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); } }

		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentRef == null ? v : parentRef.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentRef == null ? p : parentRef.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (local - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// ---- hierarchy ----
		public Transform parent { get { return parentRef; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef) return;
			for (Transform t = p; t != null; t = t.parentRef) if (t == this) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive != nowActive)
			{
				if (nowActive) EngineHost.OnHierarchyActivated(gameObject);
				else EngineHost.OnHierarchyDeactivated(gameObject);
			}
		}
		public Transform root { get { Transform t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
		public int childCount { get { return ChildList.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= ChildList.Count) throw new UnityException("Transform child out of bounds");
			return ChildList[index];
		}
		public Transform Find(string n)
		{
			if (n == null) return null;
			if (n.Length == 0) return this;
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				if (part == "..") next = cur.parentRef;
				else foreach (Transform c in cur.ChildList) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		[Obsolete] public Transform FindChild(string n) { return Find(n); }
		/// <summary>
		/// Walks a copy of the child list taken at the call, so reparenting children inside a
		/// foreach doesn't shift the walk, whereas Unity's enumerator reads the live children by
		/// index.
		/// </summary>
		public IEnumerator GetEnumerator() { return ChildList.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			return p == null ? new Vector2(Screen.width, Screen.height) : p.rect.size;
		}
		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				Vector2 size = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
