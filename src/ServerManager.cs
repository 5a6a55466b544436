using System;
using UnityEngine;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

/// <summary>
/// Starts the SDK for the loading screen: Norvelia.Manager.Init against the server in the settings,
/// the needs-update notice from its update callback, then the saved "data" and "levels" containers
/// into Player, the sign-in with the device account (created on the first run) and the strings of
/// the chosen language ("lang" pref), else the device's. Initialized turns true once all of that is
/// done (and the notice, if shown, is closed).
/// </summary>
public static class ServerManager
{
	static bool started, ready, updateNoticeOpen;
	static int loadsPending;

	public static bool Initialized
	{
		get { return ready && loadsPending == 0 && !updateNoticeOpen; }
	}

	public static void Init()
	{
		if (started) return;
		started = true;

		Norvelia.Manager.Init(OnReady, OnRequiresUpdate);
	}

	static void OnRequiresUpdate()
	{
		updateNoticeOpen = true;
		Modal_NeedsUpdate.Show(() => updateNoticeOpen = false);
	}

	static void OnReady()
	{
		loadsPending = 3;
		Norvelia.Data.Utils.LoadLocal<PlayerData>("data", (container, data) =>
		{
			if (data != null) Player.SetData(data);
			loadsPending--;
		});
		Norvelia.Data.Utils.LoadLocal<LevelDataContainer>("levels", (container, levels) =>
		{
			if (levels != null) Player.SetLevels(levels);
			loadsPending--;
		});
		if (Norvelia.Manager.Online) SignIn();
		else LoadLanguage();
		ready = true;
	}

	/// <summary>Logs in with this device's account, creating it when the server has none yet.</summary>
	static void SignIn()
	{
		Norvelia.Accounts.Login(AuthenticationMethods.Device, login =>
		{
			if (login.Status == Norvelia.Manager.ResponseTypes.SUCCESS) LoadLanguage();
			else Norvelia.Accounts.Create(AuthenticationMethods.Device, created => LoadLanguage());
		});
	}

	static void LoadLanguage()
	{
		Languages language;
		if (PlayerPrefs.HasKey("lang")) language = (Languages)PlayerPrefs.GetInt("lang");
		else if (!Enum.TryParse(Application.systemLanguage.ToString(), true, out language)) language = Languages.ENGLISH;

		if (Norvelia.Localization.CurrentLanguage == language) loadsPending--;
		else Norvelia.Localization.SetLanguage(language, success => loadsPending--);
	}
}
