/// <summary>
/// The game's own analytics entry (the loading screen, which does not import Norvelia, calls
/// StartSession once per launch): it reports the session start to the analytics providers the SDK's
/// settings enable.
/// </summary>
public static class Analytics
{
	public static void StartSession()
	{
		Norvelia.Analytics.LogEvent(Norvelia.Analytics.AnalyticsTypes.Unity | Norvelia.Analytics.AnalyticsTypes.Google, "Session", "Start", "Session Start");
	}
}
