// Stand-in for the Prime31 Etcetera Android plug-in's event manager (native alert dialogs). There is no device
// dialog here: the host or a test plays the user's tap with ClickAlertButton, which raises the plug-in's event.
using System;

public static class EtceteraAndroidManager
{
	/// <summary>Raised with the text of the alert button the user tapped.</summary>
	public static event Action<string> alertButtonClickedEvent;

	/// <summary>Host-facing (not the plug-in's API): the user taps the alert button showing this text.</summary>
	public static void ClickAlertButton(string buttonText)
	{
		Action<string> handler = alertButtonClickedEvent;
		if (handler != null) handler(buttonText);
	}
}
