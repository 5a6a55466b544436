// Part of the engine stand-in (stands in for UnityEngine.Resources, ScriptableObject, TextAsset): assets from the host's prefabs and src/Resources files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Call("Awake");
			so.Call("OnEnable");
			return so;
		}
		internal void Call(string message)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				Messages.Invoke(this, m, null);
				return;
			}
		}
		internal void SendDestroyMessages() { Call("OnDisable"); Call("OnDestroy"); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text
		{
			get
			{
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

		internal static string NormalizePath(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim().Trim('/');
		}
		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string p = NormalizePath(path);
			Type type = systemTypeInstance ?? typeof(Object);
			List<Object> list;
			if (cache.TryGetValue(p, out list))
			{
				foreach (Object o in list)
				{
					if (o.isDestroyed) continue;
					if (type.IsInstanceOfType(o)) return o;
					if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
				}
			}
			Object made = Make(p, type);
			if (made == null) return null;
			if (!cache.TryGetValue(p, out list)) cache[p] = list = new List<Object>();
			list.Add(made);
			if (made is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)made).GetComponent(type);
			return made;
		}

		static Object Make(string p, Type type)
		{
			Func<GameObject> prefab;
			if ((type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)) && EngineHost.PrefabBuilders.TryGetValue(p, out prefab))
			{
				GameObject go = EngineHost.BuildAsset(prefab);
				if (go != null && string.IsNullOrEmpty(go.name)) go.name = FileName(p);
				return go;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
			{
				string file = FindFile(p, new[] { ".json", ".asset" });
				if (file == null) return null;
				// Awake and OnEnable run before the JSON fields are filled in, while in Unity a
				// loaded asset already holds its serialized data when those messages run.
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				JsonInto(so, File.ReadAllText(file));
				so.name = FileName(p);
				return so;
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(p, textExtensions);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = FileName(p) };
				if (type == typeof(TextAsset)) return null;
			}
			Type assetType = type;
			if (type == typeof(Object) || type.IsAbstract)
			{
				assetType = EngineHost.AssetTypeFor(p);
				if (assetType == null || !type.IsAssignableFrom(assetType)) return null;
			}
			if (typeof(Component).IsAssignableFrom(assetType) || assetType == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(assetType)) return null;
			// Only a blank object named after the file comes back, built with default constructor
			// arguments or left uninitialized, none of the asset's content is read, and Unity
			// would return the real asset.
			Object placeholder = CreateBlank(assetType);
			placeholder.name = FileName(p);
			return placeholder;
		}

		static Object CreateBlank(Type t)
		{
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (c != null) return (Object)c.Invoke(null);
			ConstructorInfo any = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			if (any != null)
			{
				try
				{
					object[] args = any.GetParameters().Select(pi => pi.ParameterType.IsValueType ? Activator.CreateInstance(pi.ParameterType) : null).ToArray();
					return (Object)any.Invoke(args);
				}
				catch (TargetInvocationException) { }
			}
			return (Object)RuntimeHelpers.GetUninitializedObject(t);
		}

		static string FileName(string p) { int i = p.LastIndexOf('/'); return i < 0 ? p : p.Substring(i + 1); }

		static string FindFile(string p, string[] extensions)
		{
			string root = EngineHost.ResourcesPath;
			foreach (string ext in extensions)
			{
				string f = Path.Combine(root, p + ext);
				if (File.Exists(f)) return f;
			}
			// case-insensitive fallback, like the engine's asset lookup
			string dir = Path.GetDirectoryName(Path.Combine(root, p));
			if (dir == null || !Directory.Exists(dir)) return null;
			string name = FileName(p);
			foreach (string f in Directory.GetFiles(dir))
			{
				string fn = Path.GetFileNameWithoutExtension(f);
				if (string.Equals(fn, name, StringComparison.OrdinalIgnoreCase) && extensions.Any(e => string.Equals(Path.GetExtension(f), e, StringComparison.OrdinalIgnoreCase))) return f;
			}
			return null;
		}

		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString,
			Converters = { new JsonStringEnumConverter() }
		};

		/// <summary>Reads a JSON object into the target's fields and properties by name.</summary>
		internal static void JsonInto(object target, string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				Type t = target.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
				{
					FieldInfo f = t.GetField(prop.Name, flags) ?? t.GetFields(flags).FirstOrDefault(x => string.Equals(x.Name, prop.Name, StringComparison.OrdinalIgnoreCase));
					if (f != null && !f.IsInitOnly) { f.SetValue(target, prop.Value.Deserialize(f.FieldType, jsonOptions)); continue; }
					PropertyInfo pi = t.GetProperty(prop.Name, flags) ?? t.GetProperties(flags).FirstOrDefault(x => string.Equals(x.Name, prop.Name, StringComparison.OrdinalIgnoreCase));
					if (pi != null && pi.CanWrite) pi.SetValue(target, prop.Value.Deserialize(pi.PropertyType, jsonOptions));
				}
			}
		}
	}
}
