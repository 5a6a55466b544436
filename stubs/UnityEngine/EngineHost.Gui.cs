// Part of the engine stand-in: the host-facing members for the immediate-mode GUI (click a GUI button, type into a GUI field, read the screen).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>The next OnGUI pass that draws a GUI button with this label gets true from it, once.</summary>
		public static void ClickGuiButton(string label) { GUI.QueueClick(label); }

		/// <summary>In the next OnGUI pass, the index-th text or password field drawn (counting from 0) returns this text, once.</summary>
		public static void TypeGuiField(int index, string text) { GUI.QueueTyping(index, text); }

		/// <summary>The texts drawn in the last OnGUI pass, in drawing order (labels, boxes, buttons, field contents; passwords masked).</summary>
		public static IReadOnlyList<string> GuiLabels { get { return GUI.LastLabels; } }

		/// <summary>The labels of the GUI buttons drawn in the last OnGUI pass.</summary>
		public static IReadOnlyList<string> GuiButtons { get { return GUI.LastButtons; } }
	}
}
