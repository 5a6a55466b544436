// Part of the engine stand-in: the immediate-mode GUI (GUI, GUIStyle, TextAnchor); answers come from what the host fed in.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }

		/// <summary>A style named after one of the skin's built-in styles ("button", "box", "label", "textfield").</summary>
		public GUIStyle(string styleName)
		{
			name = styleName ?? "";
			if (name == "button" || name == "box") { alignment = TextAnchor.MiddleCenter; normal.textColor = Color.white; }
			if (name == "box") alignment = TextAnchor.UpperCenter;
		}
	}

	/// <summary>
	/// GUI calls made from OnGUI. Each pass (between the frame loop's BeginGuiFrame and EndGuiFrame) records what is
	/// drawn; a button the host clicked answers true once, a text field the host typed into returns the typed text once.
	/// </summary>
	public static class GUI
	{
		static readonly object gate = new object();
		static List<string> pendingClicks = new List<string>();
		static Dictionary<int, string> pendingTyping = new Dictionary<int, string>();
		static List<string> passClicks = new List<string>();
		static Dictionary<int, string> passTyping = new Dictionary<int, string>();
		static List<string> passLabels = new List<string>();
		static List<string> passButtons = new List<string>();
		static int passFieldIndex;
		static string[] lastLabels = new string[0];
		static string[] lastButtons = new string[0];

		// ---- host side (through EngineHost) ----
		internal static void QueueClick(string label) { lock (gate) pendingClicks.Add(label ?? ""); }
		internal static void QueueTyping(int index, string text) { lock (gate) pendingTyping[index] = text ?? ""; }
		internal static IReadOnlyList<string> LastLabels { get { lock (gate) return lastLabels; } }
		internal static IReadOnlyList<string> LastButtons { get { lock (gate) return lastButtons; } }

		/// <summary>Starts an OnGUI pass: what the host fed in since the last pass applies to this one.</summary>
		internal static void BeginGuiFrame()
		{
			lock (gate)
			{
				passClicks = pendingClicks; pendingClicks = new List<string>();
				passTyping = pendingTyping; pendingTyping = new Dictionary<int, string>();
				passLabels = new List<string>();
				passButtons = new List<string>();
				passFieldIndex = 0;
			}
		}

		/// <summary>Ends an OnGUI pass: publishes what was drawn; a click or typing that met no control is reported and dropped.</summary>
		internal static void EndGuiFrame()
		{
			List<string> missedClicks; Dictionary<int, string> missedTyping;
			lock (gate)
			{
				lastLabels = passLabels.ToArray();
				lastButtons = passButtons.ToArray();
				missedClicks = passClicks; missedTyping = passTyping;
				passClicks = new List<string>(); passTyping = new Dictionary<int, string>();
			}
			foreach (string label in missedClicks) Debug.LogError("No GUI button \"" + label + "\" was drawn; the click did nothing.");
			foreach (var t in missedTyping) Debug.LogError("No GUI text field #" + t.Key + " was drawn; the typing did nothing.");
		}

		internal static void ResetState()
		{
			lock (gate)
			{
				pendingClicks.Clear(); pendingTyping.Clear(); passClicks.Clear(); passTyping.Clear();
				passLabels.Clear(); passButtons.Clear(); passFieldIndex = 0;
				lastLabels = new string[0]; lastButtons = new string[0];
			}
		}

		static void Drawn(string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			lock (gate) passLabels.Add(text);
		}

		static string Field(string text, char? mask)
		{
			string typed;
			lock (gate)
			{
				int index = passFieldIndex++;
				if (passTyping.TryGetValue(index, out typed)) passTyping.Remove(index);
				else typed = null;
			}
			string result = typed ?? text ?? "";
			Drawn(mask.HasValue ? new string(mask.Value, result.Length) : result);
			return result;
		}

		// ---- Unity API ----
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			text = text ?? "";
			bool clicked;
			lock (gate)
			{
				passButtons.Add(text);
				clicked = passClicks.Remove(text);
			}
			Drawn(text);
			return clicked;
		}

		public static void Label(Rect position, string text, GUIStyle style) { Drawn(text); }

		public static void Box(Rect position, string text, GUIStyle style) { Drawn(text); }

		public static string TextField(Rect position, string text, GUIStyle style) { return Field(text, null); }

		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Field(password, maskChar); }

		/// <summary>Nothing scrolls without a pointer, so the scroll position comes back as passed.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
