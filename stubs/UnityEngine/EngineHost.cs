// Part of the engine stand-in: the host-facing side (not Unity API) – scene and prefab registry, the frame loop, object lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// ---------------- registry ----------------
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> SceneNames = new List<string>();
		internal static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Registers a scene; its build index is the registration order.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneBuilders.ContainsKey(name)) SceneNames.Add(name);
			sceneBuilders[name] = build;
		}
		/// <summary>Registers a prefab for Resources.Load(path); built once (as an asset, no messages) on first load.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { PrefabBuilders[Resources.NormalizePath(path)] = build; }

		static string persistentPath;
		/// <summary>Application.persistentDataPath: env GAME_DATA_PATH, else ~/.critter-data.</summary>
		public static string PersistentDataPath
		{
			get
			{
				if (persistentPath == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					persistentPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".critter-data");
				}
				return persistentPath;
			}
			set { persistentPath = value; PlayerPrefs.Unload(); }
		}
		static string resourcesPath;
		/// <summary>Folder Resources.Load reads ScriptableObject JSON and TextAssets from.</summary>
		public static string ResourcesPath
		{
			get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesPath = value; Resources.ClearCache(); }
		}

		/// <summary>What Application.internetReachability answers (default: reachable over LAN).</summary>
		public static NetworkReachability InternetReachability { get { return Application.internetReachability; } set { Application.internetReachability = value; } }

		/// <summary>Raised for every Debug.Log* line (type, message text without prefix).</summary>
		public static event Action<LogType, string> Logged
		{
			add { Debug.Logged += value; }
			remove { Debug.Logged -= value; }
		}

		/// <summary>URLs passed to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		// ---------------- objects ----------------
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<GameObject> assets = new List<GameObject>();
		static int buildingAsset;
		static int suspend;
		static bool buildingScene;
		static bool inFrame;
		static string pendingScene;
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<(Object obj, float at)> timedDestroy = new List<(Object, float)>();
		static int sceneHandles = 2;

		static EngineHost() { SceneManager.active = new Scene(1, "", -1); }

		internal static bool BuildingAsset { get { return buildingAsset > 0; } }
		/// <summary>True while a scene builder or a prefab builder runs.</summary>
		internal static bool Building { get { return buildingAsset > 0 || buildingScene; } }
		internal static void Register(GameObject go) { (go.isAsset ? assets : live).Add(go); }

		/// <summary>Every live (not destroyed) GameObject in creation order, active or not.</summary>
		public static GameObject[] AllObjects() { live.RemoveAll(g => g.isDestroyed); return live.ToArray(); }
		/// <summary>Every GameObject active in the hierarchy, in creation order.</summary>
		public static GameObject[] AllActiveObjects() { return AllObjects().Where(g => g.activeInHierarchy).ToArray(); }
		internal static GameObject[] LiveObjects() { return AllObjects(); }

		/// <summary>Builds a prefab asset: objects made inside get no messages and are not in the scene.</summary>
		internal static GameObject BuildAsset(Func<GameObject> build)
		{
			buildingAsset++;
			try { return build(); }
			finally { buildingAsset--; }
		}

		sealed class Suspension : IDisposable { public void Dispose() { suspend--; } }
		internal static IDisposable SuspendLifecycle() { suspend++; return new Suspension(); }
		static bool Deferred(GameObject go) { return go.isAsset || suspend > 0 || buildingScene; }

		static IEnumerable<MonoBehaviour> Behaviours(GameObject go) { return go.components.OfType<MonoBehaviour>().Where(m => !m.isDestroyed).ToArray(); }
		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.ChildList.ToArray())
				foreach (GameObject g in Tree(c.gameObject)) yield return g;
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.isDestroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.life.awoken)
			{
				mb.life.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.life.enabledCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.life.enabledCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}
		static void Disable(MonoBehaviour mb)
		{
			if (!mb.life.enabledCalled) return;
			mb.life.enabledCalled = false;
			Messages.Call(mb, "OnDisable");
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || Deferred(c.gameObject)) return;
			AwakeAndEnable(mb);
		}
		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.isDestroyed || Deferred(mb.gameObject)) return;
			if (mb.enabledFlag) { if (mb.life.awoken || mb.gameObject.activeInHierarchy) AwakeAndEnable(mb); }
			else Disable(mb);
		}
		internal static void OnHierarchyActivated(GameObject go)
		{
			if (Deferred(go)) return;
			foreach (GameObject g in Tree(go))
			{
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in Behaviours(g)) AwakeAndEnable(mb);
			}
		}
		internal static void OnHierarchyDeactivated(GameObject go)
		{
			if (go.isAsset) return;
			foreach (GameObject g in Tree(go))
			{
				foreach (MonoBehaviour mb in Behaviours(g)) Disable(mb);
				Coroutines.StopAllOn(g);
			}
		}
		/// <summary>Awake/OnEnable on a freshly instantiated hierarchy (unless inside a scene or prefab build).</summary>
		internal static void ActivateNew(GameObject root)
		{
			if (Deferred(root)) return;
			OnHierarchyActivated(root);
		}
		static void AwakePending()
		{
			foreach (GameObject g in LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in Behaviours(g)) AwakeAndEnable(mb);
			}
		}

		// ---------------- destroy ----------------
		/// <summary>Object.Destroy: the object goes at the end of the current frame phase (or in the next frame
		/// when called between frames, e.g. from a host's tap), as the engine delays destruction.</summary>
		internal static void QueueDestroy(Object obj)
		{
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}
		internal static void ScheduleDestroy(Object obj, float at) { timedDestroy.Add((obj, at)); }
		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go, true); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) DestroyBehaviour(mb);
				c.isDestroyed = true;
				if (c.gameObject != null) c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null) so.SendDestroyMessages();
			obj.isDestroyed = true;
		}
		static void DestroyBehaviour(MonoBehaviour mb)
		{
			Disable(mb);
			mb.StopAllCoroutines();
			if (mb.life.awoken) { mb.life.awoken = false; Messages.Call(mb, "OnDestroy"); }
			mb.isDestroyed = true;
		}
		static void DestroyGameObject(GameObject go, bool detach)
		{
			if (go.isDestroyed) return;
			// OnDisable for the whole tree first (it goes inactive), then OnDestroy
			foreach (GameObject g in Tree(go))
				foreach (MonoBehaviour mb in Behaviours(g)) Disable(mb);
			foreach (GameObject g in Tree(go).ToArray())
			{
				foreach (MonoBehaviour mb in Behaviours(g)) DestroyBehaviour(mb);
				foreach (Component c in g.components) c.isDestroyed = true;
				g.isDestroyed = true;
				Physics.Forget(g);
			}
			if (detach && go.transform.parent != null) go.transform.SetParentRaw(null);
			live.Remove(go);
		}

		// ---------------- scenes ----------------
		internal static void RequestSceneLoad(string name) { pendingScene = name; }

		/// <summary>Loads a registered scene now (destroying what is not kept across loads), then Awake/OnEnable its objects.</summary>
		public static void LoadScene(string name)
		{
			EnsureStarted();
			string found = SceneNames.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			if (found == null) { SceneManager.LoadScene(name); pendingScene = null; return; }
			pendingScene = null;
			DoLoadScene(found);
		}

		static void DoLoadScene(string name)
		{
			Scene previous = SceneManager.active;
			FlushDestroys();
			foreach (GameObject g in LiveObjects())
				if (g.transform.parent == null && !g.keepOnLoad) DestroyGameObject(g, false);
			FlushDestroys();
			live.RemoveAll(g => g.isDestroyed);
			timedDestroy.RemoveAll(t => t.obj.isDestroyed);
			SceneManager.active = new Scene(sceneHandles++, name, SceneNames.IndexOf(name));
			buildingScene = true;
			try { sceneBuilders[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { buildingScene = false; }
			AwakePending();
			FlushDestroys();
			RunAfterSceneLoad();
			SceneManager.RaiseLoaded(previous);
		}
		public static string ActiveSceneName { get { return SceneManager.active.name; } }

		// ---------------- start-up ----------------
		static bool started;
		static List<MethodInfo> afterSceneLoad;
		/// <summary>Before the first scene loads: calls every static [RuntimeInitializeOnLoadMethod] method once
		/// (AfterSceneLoad ones right after the first scene's Awake/OnEnable).</summary>
		static void EnsureStarted()
		{
			if (started) return;
			started = true;
			List<MethodInfo> before = new List<MethodInfo>();
			afterSceneLoad = new List<MethodInfo>();
			foreach (Assembly asm in AllAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (a == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
						(a.loadType == RuntimeInitializeLoadType.AfterSceneLoad ? afterSceneLoad : before).Add(m);
					}
				}
			}
			RunInit(before);
		}
		static void RunAfterSceneLoad()
		{
			if (afterSceneLoad == null) return;
			List<MethodInfo> list = afterSceneLoad;
			afterSceneLoad = null;
			RunInit(list);
		}
		static void RunInit(List<MethodInfo> methods)
		{
			foreach (MethodInfo m in methods)
			{
				try { m.Invoke(null, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}
		/// <summary>Loaded assemblies plus everything the entry assembly references (loaded on demand), skipping the framework.</summary>
		static IEnumerable<Assembly> AllAssemblies()
		{
			Dictionary<string, Assembly> seen = new Dictionary<string, Assembly>();
			Queue<Assembly> todo = new Queue<Assembly>();
			Action<Assembly> add = a =>
			{
				if (a == null || a.IsDynamic) return;
				string n = a.GetName().Name;
				if (seen.ContainsKey(n) || IsFramework(n)) return;
				seen[n] = a;
				todo.Enqueue(a);
			};
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) add(a);
			add(Assembly.GetEntryAssembly());
			while (todo.Count > 0)
			{
				Assembly a = todo.Dequeue();
				foreach (AssemblyName r in a.GetReferencedAssemblies())
				{
					if (seen.ContainsKey(r.Name) || IsFramework(r.Name)) continue;
					try { add(Assembly.Load(r)); } catch (Exception) { }
				}
			}
			return seen.Values;
		}
		static bool IsFramework(string n)
		{
			return n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft.", StringComparison.Ordinal) || n == "mscorlib" || n == "netstandard"
				|| n.StartsWith("xunit", StringComparison.Ordinal) || n == "Newtonsoft.Json" || n.StartsWith("testhost", StringComparison.Ordinal);
		}

		// ---------------- the frame ----------------
		static MonoBehaviour[] ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in LiveObjects())
				if (g.activeInHierarchy)
					foreach (MonoBehaviour mb in Behaviours(g)) if (mb.enabledFlag) list.Add(mb);
			return list.ToArray();
		}
		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (!mb.isActiveAndEnabled || !mb.life.started) continue;
				if (Messages.Has(mb.GetType(), message)) Messages.Call(mb, message);
			}
			FlushDestroys();
		}
		static void RunStarts()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in ActiveBehaviours())
				{
					if (mb.life.started || !mb.life.awoken || !mb.isActiveAndEnabled) continue;
					mb.life.started = true;
					any = true;
					object r = Messages.Call(mb, "Start");
					IEnumerator e = r as IEnumerator;
					if (e != null && !mb.isDestroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e, "Start");
				}
				FlushDestroys();
				if (!any) break;
			}
		}

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, triggers, OnGUI, end-of-frame coroutines, destroys, scene load.</summary>
		public static void Frame()
		{
			EnsureStarted();
			RunAfterSceneLoad();
			inFrame = true;
			try
			{
				Time.Advance();
				foreach (var t in timedDestroy.ToArray())
					if (Time.time >= t.at) { timedDestroy.Remove(t); QueueDestroy(t.obj); }
				FlushDestroys();
				RunStarts();
				CallAll("Update");
				FlushDestroys();
				Coroutines.Run(false);
				FlushDestroys();
				CallAll("LateUpdate");
				Physics.StepTriggers();
				FlushDestroys();
				GUI.BeginGuiFrame();
				try { CallAll("OnGUI"); }
				finally { GUI.EndGuiFrame(); }
				Coroutines.Run(true);
				FlushDestroys();
				if (pendingScene != null)
				{
					string s = pendingScene;
					pendingScene = null;
					DoLoadScene(s);
				}
			}
			finally
			{
				inFrame = false;
				EndFrameInput();
			}
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		// ---------------- input ----------------
		static void EndFrameInput()
		{
			Input.down.Clear();
			Input.up.Clear();
			foreach (KeyCode k in Input.releaseAfterFrame) { Input.held.Remove(k); Input.up.Add(k); }
			Input.releaseAfterFrame.Clear();
			for (int i = Input.touchList.Count - 1; i >= 0; i--)
			{
				Touch t = Input.touchList[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) Input.touchList.RemoveAt(i);
				else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; Input.touchList[i] = t; }
			}
		}
		/// <summary>Holds a key down from the next frame on (GetKeyDown true in that frame).</summary>
		public static void KeyDown(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
		/// <summary>Releases a held key (GetKeyUp true in the next frame).</summary>
		public static void KeyUp(KeyCode key) { if (Input.held.Remove(key)) Input.up.Add(key); }
		/// <summary>Presses a key for exactly the next frame: GetKeyDown and GetKey true in it, GetKeyUp in the one after.</summary>
		public static void PressKey(KeyCode key) { KeyDown(key); if (!Input.releaseAfterFrame.Contains(key)) Input.releaseAfterFrame.Add(key); }
		public static void PressKey(string key) { PressKey(Input.KeyFromName(key)); }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		/// <summary>Moves the mouse to (x, y) in screen pixels (origin bottom-left, like Input.mousePosition) and
		/// holds button 0 for the next frame only; run two frames to see the press and the release.</summary>
		public static void Click(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); PressKey(KeyCode.Mouse0); }
		/// <summary>Starts, moves or ends touch fingerId at a screen position for the next frame (Began, Moved, Ended).</summary>
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = Input.touchList.FindIndex(t => t.fingerId == fingerId);
			Touch touch = i >= 0 ? Input.touchList[i] : new Touch { fingerId = fingerId, position = position, tapCount = 1 };
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			touch.rawPosition = position;
			touch.deltaTime = Time.Step;
			touch.phase = phase;
			if (i >= 0) Input.touchList[i] = touch; else Input.touchList.Add(touch);
		}
		public static void ClearTouches() { Input.touchList.Clear(); }

		// ---------------- messages to everything ----------------
		internal static bool SendTo(MonoBehaviour mb, string method, object value) { return Messages.Send(mb, method, value); }
		internal static void SendToAll(string method, object value)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours()) Messages.Send(mb, method, value);
		}

		// ---------------- reset ----------------
		/// <summary>Destroys every scene object and clears time, input, coroutines, invokes, pending loads, the Resources
		/// cache and PlayerPrefs cache; keeps the registered scene and prefab builders, and the prefab assets already
		/// built (a game may hold them in its own caches, as assets outlive scenes).</summary>
		public static void Reset()
		{
			inFrame = false;
			foreach (GameObject g in LiveObjects()) if (g.transform.parent == null) DestroyGameObject(g, false);
			live.Clear();
			assets.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			pendingScene = null;
			Coroutines.Clear();
			Physics.Clear();
			Resources.ClearCache();
			PlayerPrefs.Unload();
			Time.ResetAll();
			Input.ResetAll();
			Random.ResetForHost();
			OpenedUrls.Clear();
			QuitRequested = false;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			SceneManager.active = new Scene(1, "", -1);
			ResetUiParts();
		}
	}
}

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<(string prefix, Type type)> assetTypes = new List<(string, Type)>();

		/// <summary>Tells untyped Resources.Load(path) what kind of asset lives at a path or under a folder prefix
		/// (for example "Sounds/" -> AudioClip); such loads then return a blank asset of that type named after the file.</summary>
		public static void RegisterAssetType(string pathOrPrefix, Type assetType)
		{
			assetTypes.Add((Resources.NormalizePath(pathOrPrefix) + (pathOrPrefix.EndsWith("/") ? "/" : ""), assetType));
		}
		internal static Type AssetTypeFor(string path)
		{
			Type best = null; int bestLen = -1;
			foreach (var a in assetTypes)
			{
				bool match = a.prefix.EndsWith("/") ? path.StartsWith(a.prefix, StringComparison.OrdinalIgnoreCase) : string.Equals(path, a.prefix, StringComparison.OrdinalIgnoreCase);
				if (match && a.prefix.Length > bestLen) { best = a.type; bestLen = a.prefix.Length; }
			}
			return best;
		}
	}
}
