// Part of the engine stand-in (stands in for UnityEngine.SceneManagement): scenes are built by the host's registered builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal readonly int handle;
		readonly string sceneName;
		readonly int index;
		internal Scene(int handle, string name, int buildIndex) { this.handle = handle; sceneName = name; index = buildIndex; }

		public string name { get { return sceneName; } }
		public bool IsValid() { return handle != 0; }
		public bool Equals(Scene o) { return handle == o.handle; }
		public override bool Equals(object o) { return o is Scene && Equals((Scene)o); }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static Scene active;

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			string found = EngineHost.SceneNames.FirstOrDefault(n => string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase))
				?? EngineHost.SceneNames.FirstOrDefault(n => sceneName != null && sceneName.EndsWith("/" + n, StringComparison.OrdinalIgnoreCase));
			if (found == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return;
			}
			// The mode argument goes unused, so an Additive request loads like Single and
			// sceneLoaded always reports Single, while Unity keeps the open scenes on an additive
			// load.
			EngineHost.RequestSceneLoad(found);
		}

		internal static void RaiseLoaded(Scene previous)
		{
			if (previous.IsValid() && sceneUnloaded != null) sceneUnloaded(previous);
			if (activeSceneChanged != null) activeSceneChanged(previous, active);
			if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
		}
	}
}
