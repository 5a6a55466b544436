// Stand-in for the PreviewLabs.PlayerPrefs plug-in (a file-backed replacement for Unity's PlayerPrefs that the
// older screens use for a few flags). Only GetInt and SetInt are called. The values live in
// PreviewLabsPlayerPrefs.json under Application.persistentDataPath; every change is written through, and the file
// is read again when the data folder changes (tests give each run its own folder).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string loadedFrom;
		static readonly object gate = new object();

		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PreviewLabsPlayerPrefs.json"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && loadedFrom == path) return values;
				values = new Dictionary<string, int>();
				loadedFrom = path;
				try
				{
					if (File.Exists(path)) values = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)) ?? values;
				}
				catch (JsonException e) { UnityEngine.Debug.LogWarning("PreviewLabs.PlayerPrefs file could not be read: " + e.Message); }
				return values;
			}
		}

		public static int GetInt(string key)
		{
			lock (gate) { int v; return Values.TryGetValue(key, out v) ? v : 0; }
		}

		public static void SetInt(string key, int value)
		{
			lock (gate)
			{
				Values[key] = value;
				string tmp = loadedFrom + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(values));
				File.Move(tmp, loadedFrom, true);
			}
		}
	}
}
