// Part of the engine stand-in: the host-facing members for uGUI (tap a button by its object's name, type into an input field).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Whether the stand-in app store (Unity IAP's IAPButton) takes payment. False by default: purchases answer unpaid.</summary>
		public static bool StorePaysPurchases { get; set; }

		/// <summary>Clears the state kept by the GUI, uGUI, store, analytics and audio parts of the stand-in (for Reset).</summary>
		internal static void ResetUiParts()
		{
			GUI.ResetState();
			StorePaysPurchases = false;
			lock (UnityEngine.Analytics.Analytics.Sent) UnityEngine.Analytics.Analytics.Sent.Clear();
			AudioListener.ResetState();
		}

		/// <summary>
		/// Taps the Button on the active GameObject with this name (or, when no object has that name, the button whose
		/// child Text shows it) and invokes its onClick if the button is enabled and interactable. Several such buttons
		/// are counted in the order the hierarchy lists them: nth picks one (from 1). Logs an error and returns false
		/// when there is no such button.
		/// </summary>
		public static bool Tap(string objectName, int nth = 1)
		{
			Button[] buttons = Object.FindObjectsOfType<Button>();
			List<Button> named = buttons.Where(b => b.gameObject.name == objectName).ToList();
			if (named.Count == 0)
				named = buttons.Where(b => b.GetComponentsInChildren<Text>().Any(t => t.text == objectName)).ToList();
			List<Transform> order = new List<Transform>();
			foreach (GameObject root in AllActiveObjects().Where(g => g.transform.parent == null))
				order.AddRange(root.GetComponentsInChildren<Transform>());
			List<Button> live = named.Where(b => b.IsInteractable()).OrderBy(b => order.IndexOf(b.transform)).ToList();
			if (live.Count < nth)
			{
				Debug.LogError(named.Count == 0
					? "Tap: no active button named \"" + objectName + "\"."
					: "Tap: no interactable button \"" + objectName + "\" number " + nth + ".");
				return false;
			}
			if (live.Count > 1 && nth == 1) Debug.LogWarning("Tap: " + live.Count + " buttons match \"" + objectName + "\"; tapping the first.");
			return live[nth - 1].Press();
		}

		/// <summary>Sets the text of the InputField on the active GameObject with this name, as typing would. Logs an error and returns false when there is none.</summary>
		public static bool TypeInto(string objectName, string text)
		{
			InputField field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.gameObject.name == objectName && f.IsInteractable());
			if (field == null)
			{
				Debug.LogError("TypeInto: no active, interactable input field named \"" + objectName + "\".");
				return false;
			}
			field.text = text;
			return true;
		}
	}
}
