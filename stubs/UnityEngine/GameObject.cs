// Part of the engine stand-in (stands in for UnityEngine.GameObject): components, activation, tags, find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		internal readonly long order;
		static long nextOrder;
		string tagValue = "Untagged";
		Transform transformRef;

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			order = ++nextOrder;
			isAsset = EngineHost.BuildingAsset;
			transformRef = new Transform();
			transformRef.Attach(this);
			this.components.Add(transformRef);
			EngineHost.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		internal void ReplaceTransformWithRect()
		{
			RectTransform rt = new RectTransform();
			rt.Attach(this);
			components[0] = rt;
			transformRef = rt;
		}

		public Transform transform { get { return transformRef; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here. Unity's setter rejects a layer outside 0 to 31 and logs an error
		/// instead.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes Untagged. Unity throws when the
		/// tag is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }

		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed) return false;
				for (Transform t = transformRef; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || isDestroyed) return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			bool nowActive = activeInHierarchy;
			if (wasActive == nowActive) return;
			if (nowActive) EngineHost.OnHierarchyActivated(this);
			else EngineHost.OnHierarchyDeactivated(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transformRef;
			if (componentType == typeof(RectTransform))
			{
				if (!(transformRef is RectTransform)) { Transform old = transformRef; ReplaceTransformWithRect(); transformRef.CopyLocalFrom(old); transformRef.TakeHierarchyFrom(old); }
				return transformRef;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = AddComponentRaw(componentType);
			EngineHost.OnComponentAdded(c);
			return c;
		}
		internal Component AddComponentRaw(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			// As the engine's serializer does, a serialized list field of a new script starts as an empty list.
			if (c is MonoBehaviour)
				foreach (FieldInfo f in componentType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && f.FieldType.IsGenericType
						&& f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null)
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
			c.Attach(this);
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.ChildList) Collect(child.gameObject, type, includeInactive, list);
		}

		// ---- legacy shortcuts ----
		[Obsolete] public Renderer renderer { get { return GetComponent<Renderer>(); } }
		[Obsolete] public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.isDestroyed) continue;
				if (EngineHost.SendTo((MonoBehaviour)c, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in EngineHost.LiveObjects())
				{
					if (!go.activeInHierarchy || go.name != parts[0]) continue;
					if (rooted && go.transform.parent != null) continue;
					Transform t = go.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return go;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// An undefined tag simply matches nothing here and gives null. Unity throws for a tag that
		/// is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}
}
