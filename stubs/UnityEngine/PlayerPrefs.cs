// Part of the engine stand-in (stands in for UnityEngine.PlayerPrefs): kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static readonly object gate = new object();

		/// <summary>The file the prefs live in.</summary>
		public static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (store != null) return store;
				store = new Store();
				try
				{
					if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message); store = new Store(); }
				return store;
			}
		}

		/// <summary>Forgets the in-memory copy (read again from the file on next use).</summary>
		internal static void Unload() { lock (gate) store = null; }

		static void Remove(string key) { Data.Int.Remove(key); Data.Float.Remove(key); Data.String.Remove(key); }

		public static void SetInt(string key, int value) { lock (gate) { Remove(key); Data.Int[key] = value; Write(); } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); Data.Float[key] = value; Write(); } }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (gate) { int v; return Data.Int.TryGetValue(key, out v) ? v : defaultValue; } }
		public static float GetFloat(string key, float defaultValue) { lock (gate) { float v; return Data.Float.TryGetValue(key, out v) ? v : defaultValue; } }
		public static bool HasKey(string key) { lock (gate) return Data.Int.ContainsKey(key) || Data.Float.ContainsKey(key) || Data.String.ContainsKey(key); }
		public static void Save() { lock (gate) Write(); }

		// Unity keeps changes in memory and writes them on Save and at quit; since a host process may end at
		// any time, every change is written through.
		static void Write()
		{
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(tmp, FilePath, true);
		}
	}
}
