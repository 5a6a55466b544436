// Part of the engine stand-in (stands in for UnityEngine.Object): names, instance ids, destroy, instantiate, find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		static int nextInstanceId;
		readonly int instanceId = ++nextInstanceId;
		string objectName = "";
		internal bool isDestroyed;

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) EngineHost.ScheduleDestroy(obj, Time.time + t);
			else EngineHost.QueueDestroy(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
			if (IsNull(go)) return;
			GameObject root = go.transform.root.gameObject;
			root.keepOnLoad = true;
		}

		// ---- find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				// Asking for GameObject, or a base type of it such as Object, returns only active
				// GameObjects and none of their components, and no ScriptableObject is ever found
				// because only scene objects are walked; Unity's FindObjectsOfType(typeof(Object))
				// also returns components and other loaded objects.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components)
				{
					if (!type.IsInstanceOfType(c)) continue;
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		// ---- instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
	}

	/// <summary>Copies a GameObject hierarchy (or a ScriptableObject) the way Instantiate does.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Dictionary<object, object> none = new Dictionary<object, object>();
				CopyFields(original, copy, none, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			// 1) mirror the hierarchy without running any messages
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component src, Component dst)> pairs = new List<(Component, Component)>();
			GameObject root;
			using (EngineHost.SuspendLifecycle())
			{
				root = MirrorTree(srcGo, map, pairs);
				// 2) copy field values, re-pointing references inside the hierarchy
				foreach (var p in pairs)
				{
					if (p.src is Transform) continue;
					CopyFields(p.src, p.dst, map, false);
					if (p.src is Behaviour) ((Behaviour)p.dst).enabledFlag = ((Behaviour)p.src).enabledFlag;
				}
				root.name = srcGo.name + "(Clone)";
				Transform t = root.transform;
				Transform srcT = srcGo.transform;
				if (position.HasValue)
				{
					if (parent != null) t.SetParent(parent, false);
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (parent != null)
				{
					if (worldSpace)
					{
						t.localPosition = srcT.position; t.localRotation = srcT.rotation; t.localScale = srcT.lossyScale;
						t.SetParent(parent, true);
					}
					else t.SetParent(parent, false);
				}
			}
			// 3) Awake/OnEnable on the clone, like a freshly loaded object
			EngineHost.ActivateNew(root);
			return (Object)map[original];
		}

		static GameObject MirrorTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			Transform st = src.transform;
			if (st is RectTransform && !(dst.transform is RectTransform)) dst.ReplaceTransformWithRect();
			Transform dt = dst.transform;
			dt.CopyLocalFrom(st);
			map[st] = dt;
			pairs.Add((st, dt));
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = dst.AddComponentRaw(c.GetType());
				map[c] = n;
				pairs.Add((c, n));
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject childCopy = MirrorTree(st.GetChild(i).gameObject, map, pairs);
				childCopy.transform.SetParentRaw(dt);
			}
			return dst;
		}

		static readonly HashSet<Type> bookkeepingTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool everything)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (bookkeepingTypes.Contains(t)) continue;
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !engineType) continue;
					if (engineType && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engineType && (!IsSerialized(f) || !UnitySerializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, engineType || everything));
				}
			}
		}

		/// <summary>The field types Unity's serializer keeps (others start from the field initializer in a clone).</summary>
		static bool UnitySerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (!t.IsGenericType || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(IDictionary).IsAssignableFrom(t);
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.IsPublic) return true;
			return f.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool shallowUnknown)
		{
			if (v == null) return null;
			if (v is Object)
			{
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && !HasObjectFields(t)) return v;
			if (v is Delegate)
			{
				Delegate d = (Delegate)v;
				List<Delegate> parts = new List<Delegate>();
				foreach (Delegate part in d.GetInvocationList())
				{
					object target;
					if (part.Target != null && map.TryGetValue(part.Target, out target))
						parts.Add(Delegate.CreateDelegate(part.GetType(), target, part.Method));
					else parts.Add(part);
				}
				return Delegate.Combine(parts.ToArray());
			}
			if (v is Array)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, shallowUnknown), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in src) n.Add(CopyValue(item, map, shallowUnknown));
				return n;
			}
			if (v is Events.UnityEventBase)
			{
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map, true);
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				&& !(v is IDictionary))
			{
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map, true);
				return n;
			}
			return v;
		}

		static bool HasObjectFields(Type t)
		{
			return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.FieldType.IsValueType);
		}
	}
}
