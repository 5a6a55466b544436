using System;

/// <summary>
/// Starts the SDK for the loading screen: Norvelia.Manager.Init against the server in the settings,
/// the needs-update notice from its update callback, then the saved "data" and "levels" containers
/// into Player. Initialized turns true once all of that is done (and the notice, if shown, is closed).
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
		loadsPending = 2;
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
		ready = true;
	}
}
