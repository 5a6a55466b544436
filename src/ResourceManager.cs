/*
 * Loads audio clips, prefabs and materials from the Resources folders Sounds, Prefabs and
 * Materials, and caches each by name in its own dictionary so that later requests skip loading.
 * Each Get method loads on a cache miss, then logs an error and returns null when the asset is not
 * found.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ResourceManager
{
	/// <summary>
	/// Only successful loads are cached, so a missing asset is looked up again on every request.
	/// </summary>
	private static Dictionary<string, AudioClip> AudioClips = new Dictionary<string, AudioClip>();
	private static Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
	private static Dictionary<string, Material> Materials = new Dictionary<string, Material>();

	public static AudioClip GetAudioClip(string name)
	{
		if (!AudioClips.ContainsKey(name)) LoadAudioClip(name);
		if (!AudioClips.ContainsKey(name))
		{
			Debug.LogErrorFormat("Failed to load AudioClip [{0}]", name);
			return null;
		}
		return AudioClips[name];
	}

	public static void LoadAudioClip(string name)
	{
		var clip = Resources.Load<AudioClip>(string.Format("Sounds/{0}", name));
		if (clip == null) return;
		// Dictionary.Add throws on an existing key, so the Load methods should be called directly
		// only for names not yet cached; the Get methods check first.
		AudioClips.Add(name, clip);
	}

	public static GameObject GetPrefab(string name)
	{
		if (!Prefabs.ContainsKey(name)) LoadPrefab(name);
		if (!Prefabs.ContainsKey(name))
		{
			Debug.LogErrorFormat("Failed to load Prefab [{0}]", name);
			return null;
		}
		return Prefabs[name];
	}

	public static void LoadPrefab(string name)
	{
		var prefab = Resources.Load<GameObject>(string.Format("Prefabs/{0}", name));
		if (prefab == null) return;
		Prefabs.Add(name, prefab);
	}

	public static Material GetMaterial(string name)
	{
		if (!Materials.ContainsKey(name)) LoadMaterial(name);
		if (!Materials.ContainsKey(name))
		{
			Debug.LogErrorFormat("Failed to load Material [{0}]", name);
			return null;
		}
		return Materials[name];
	}

	public static void LoadMaterial(string name)
	{
		var mat = Resources.Load<Material>(string.Format("Materials/{0}", name));
		if (mat == null) return;
		Materials.Add(name, mat);
	}
}
