// Part of the engine stand-in (stands in for UnityEngine.Application and Screen).
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string p = EngineHost.PersistentDataPath;
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// This only logs the URL and records it in EngineHost.OpenedUrls, while Unity hands the
		/// URL to the system so that it opens in the browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); EngineHost.OpenedUrls.Add(url); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; EngineHost.SendToAll("OnApplicationQuit", null); }

		[Obsolete] public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}
}
