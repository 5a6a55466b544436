// Host example: the typed commands (frames, tap, key, gui, type, click, drag, alert, screen, quit).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Parses one typed line into a verb and its argument, drives EngineHost with the matching
	/// input, then steps the engine so the effect lands before the next command. Run splits only on
	/// the first space, so text arguments keep their inner spaces. Frames and Drag are the helpers
	/// that span several frames. Screen walks the active hierarchy through Print to dump what a
	/// player would see. Run's result tells the caller whether to keep reading: quit returns false
	/// at once, and any other command returns false once the engine has asked to quit.
	/// </summary>
	public static class Commands
	{
		/// <summary>Runs one command line; false ends the session.</summary>
		public static bool Run(string line, TextWriter output)
		{
			// Splitting into at most two pieces keeps every later space in the argument, so "type
			// 0 hello world" gives verb "type" and argument "0 hello world"; an all-blank line
			// gives no parts at all.
			string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			// A blank line does nothing and keeps the session going.
			if (parts.Length == 0) return true;
			string arg = parts.Length > 1 ? parts[1] : "";
			switch (parts[0].ToLowerInvariant())
			{
				// With no argument exactly one frame runs; a non-numeric argument makes int.Parse
				// throw a FormatException out of Run.
				case "frames": Frames(arg.Length > 0 ? int.Parse(arg) : 1); break;
				case "tap":
					string[] tap = arg.Split(' ');
					int nth;
					// A trailing number picks which match to tap, so "tap Button_Play 2" passes
					// index 2, while a single word uses the one-argument overload. The name is cut
					// at the last space, so a name with inner spaces still works when an index
					// follows it.
					if (tap.Length > 1 && int.TryParse(tap[tap.Length - 1], out nth)) EngineHost.Tap(arg.Substring(0, arg.LastIndexOf(' ')), nth);
					else EngineHost.Tap(arg);
					// Every input command runs one frame afterwards so listeners and layout react
					// before the next line is read.
					EngineHost.Frame();
					break;
				case "key": EngineHost.PressKey(arg); EngineHost.Frame(); break;
				case "gui": EngineHost.ClickGuiButton(arg); EngineHost.Frame(); break;
				case "type":
					string[] field = arg.Split(new[] { ' ' }, 2);
					// The first word must be the field index and everything after it is the text,
					// spaces included; with no text the field gets an empty string.
					EngineHost.TypeGuiField(int.Parse(field[0]), field.Length > 1 ? field[1] : "");
					EngineHost.Frame();
					break;
				case "click":
					string[] at = arg.Split(' ');
					// Both coordinates are parsed with the invariant culture, so a decimal point
					// works on any machine locale.
					EngineHost.Click(float.Parse(at[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture));
					EngineHost.Frame();
					break;
				case "input":
					string[] input = arg.Split(new[] { ' ' }, 2);
					EngineHost.TypeInto(input[0], input.Length > 1 ? input[1] : "");
					EngineHost.Frame();
					break;
				case "drag":
					// All five values go through float parsing and the frame count is truncated by
					// the cast, so "drag 0 0 100 0 4.7" moves over 4 frames.
					float[] d = arg.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					Drag(d[0], d[1], d[2], d[3], (int)d[4]);
					break;
				case "alert": EtceteraAndroidManager.ClickAlertButton(arg); EngineHost.Frame(); break;
				case "notification": UTNotifications.Manager.Instance.Click(int.Parse(arg)); EngineHost.Frame(); break;
				case "screen": Screen(output); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + parts[0] + " (frames N, tap NAME [N], key NAME, gui LABEL, type N TEXT, input NAME TEXT, click X Y, drag X1 Y1 X2 Y2 N, alert BUTTON, notification ID, screen, quit)"); break;
			}
			// A command can make the game request a quit, and that also ends the session.
			return !EngineHost.QuitRequested;
		}

		/// <summary>Runs frames, leaving the server stand-in a moment to answer between them.</summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				EngineHost.Frame();
				// The short sleep between frames gives work running off the main thread time to
				// answer before the next frame reads it.
				System.Threading.Thread.Sleep(2);
			}
		}

		/// <summary>Presses the mouse at (x1, y1), moves it to (x2, y2) over n frames, then releases it.</summary>
		public static void Drag(float x1, float y1, float x2, float y2, int n)
		{
			EngineHost.SetMousePosition(new Vector3(x1, y1, 0f));
			// The button goes down at the start point and a frame runs, so the press is seen
			// before any movement.
			EngineHost.KeyDown(KeyCode.Mouse0);
			EngineHost.Frame();
			for (int i = 1; i <= n; i++)
			{
				// Step i puts the pointer i/n of the way along, so the last step lands exactly on
				// the end point; from (0,0) to (100,50) with n = 2 the steps are (50,25) then
				// (100,50). With n of zero no move happens and the release is at the start.
				EngineHost.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / n, y1 + (y2 - y1) * i / n, 0f));
				EngineHost.Frame();
			}
			// Releasing and running one more frame lets release handlers see the end of the drag.
			EngineHost.KeyUp(KeyCode.Mouse0);
			EngineHost.Frame();
		}

		/// <summary>Prints the active objects with their text and state, and the labels the last OnGUI pass drew.</summary>
		public static void Screen(TextWriter output)
		{
			output.WriteLine("== scene " + EngineHost.ActiveSceneName);
			// Only roots are taken because Print recurses into children; starting from every
			// active object would print each subtree again.
			foreach (GameObject root in EngineHost.AllActiveObjects().Where(g => g.transform.parent == null))
				Print(root.transform, 0, output);
			foreach (string label in EngineHost.GuiLabels) output.WriteLine("gui: " + label);
			if (EtceteraAndroidManager.ShownAlertButton != null) output.WriteLine("alert: [" + EtceteraAndroidManager.ShownAlertButton + "]");
			UTNotifications.Manager device = UnityEngine.Object.FindObjectOfType<UTNotifications.Manager>();
			if (device != null)
				foreach (UTNotifications.ReceivedNotification n in device.ShownNotifications)
					output.WriteLine("notification " + n.id + ": " + n.title + " - " + n.text);
		}

		static void Print(Transform t, int depth, TextWriter output)
		{
			// An inactive object cuts off its whole subtree, children included.
			if (!t.gameObject.activeInHierarchy) return;
			Vector3 p = t.localPosition, s = t.localScale;
			// Indentation is two spaces per depth, only the x scale is shown, and positions round
			// to one decimal, so 12.345 prints as 12.3.
			string line = new string(' ', depth * 2) + t.name + string.Format(" pos({0:0.#},{1:0.#}) scale {2:0.##}", p.x, p.y, s.x);
			foreach (Component c in t.gameObject.GetComponents<Component>())
			{
				// Checks go from specific to general: Text is a Graphic, so it must be caught
				// before the Graphic branch. That branch prints colour alpha times CanvasRenderer
				// alpha, so 0.8 and 0.5 print as alpha 0.4. The last branch names any other
				// script, skipping Graphics and Selectables already covered.
				if (c is Text text) line += " text \"" + text.text + "\"";
				else if (c is Slider slider) line += string.Format(" value {0:0.##}", slider.value);
				else if (c is Button) line += " [button]";
				else if (c is Graphic g) line += g.enabled ? string.Format(" alpha {0:0.##}", g.color.a * g.canvasRenderer.GetAlpha()) : " (hidden)";
				else if (c is MonoBehaviour && !(c is Graphic) && !(c is Selectable)) line += " <" + c.GetType().Name + ">";
			}
			output.WriteLine(line);
			// Children print after their parent, one level deeper.
			foreach (Transform child in t) Print(child, depth + 1, output);
		}
	}
}
