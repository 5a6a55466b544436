// Part of the engine stand-in (stands in for UnityEngine.GameObject): components, activation, tags, find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		internal Scene sceneRef;
		internal readonly long order;
		static long nextOrder;
		string tagValue = "Untagged";
		Transform transformRef;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			order = ++nextOrder;
			isAsset = EngineHost.BuildingAsset;
			sceneRef = SceneManager.GetActiveScene();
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
		public int layer { get; set; }
		public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return tagValue == tag; }
		public Scene scene { get { return sceneRef; } }
		public bool isStatic { get; set; }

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
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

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
		[Obsolete] public void SetActiveRecursively(bool state) { SetActive(state); foreach (Transform c in transform) c.gameObject.SetActiveRecursively(state); }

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
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (!c.isDestroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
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
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transformRef; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = transformRef; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		// ---- legacy shortcuts ----
		[Obsolete] public Collider collider { get { return GetComponent<Collider>(); } }
		[Obsolete] public Renderer renderer { get { return GetComponent<Renderer>(); } }
		[Obsolete] public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		[Obsolete] public Animation animation { get { return GetComponent<Animation>(); } }
		[Obsolete] public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		[Obsolete] public Camera camera { get { return GetComponent<Camera>(); } }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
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
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transformRef; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform c in transformRef.ChildList.ToArray()) c.gameObject.BroadcastMessage(methodName, parameter, options);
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
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.LiveObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
