// Stand-in for the Prime31 Etcetera Android plug-in's native alert dialogs and their event manager. There is no
// device dialog here: ShowAlert logs the alert and keeps it shown; the host or a test plays the user's tap with
// ClickAlertButton, which closes it and raises the plug-in's event.
using System;
using UnityEngine;

public static class EtceteraAndroidManager
{
	/// <summary>Raised with the text of the alert button the user tapped.</summary>
	public static event Action<string> alertButtonClickedEvent;

	/// <summary>Host-facing: the button text of the alert on screen, or null when none is shown.</summary>
	public static string ShownAlertButton { get; private set; }

	/// <summary>Shows a native alert with one button.</summary>
	public static void ShowAlert(string title, string message, string buttonText)
	{
		Debug.LogFormat("[Alert] {0}: {1} [{2}]", title, message, buttonText);
		ShownAlertButton = buttonText;
	}

	/// <summary>Host-facing (not the plug-in's API): the user taps the button of the shown alert; false when no alert shows it.</summary>
	public static bool ClickAlertButton(string buttonText)
	{
		if (ShownAlertButton != buttonText)
		{
			Debug.LogError("Alert: no alert with the button \"" + buttonText + "\" is shown.");
			return false;
		}
		ShownAlertButton = null;
		Action<string> handler = alertButtonClickedEvent;
		if (handler != null) handler(buttonText);
		return true;
	}
}
