using UnityEngine;

/// <summary>
/// Where gameplay reports its achievement counters (pickups of each kind, alarms cancelled...).
/// The counters themselves are kept by CritterEscape; the goals behind each key and their platform
/// achievement ids are not part of the game's code, so a report is only logged.
/// </summary>
public static class AchievementsManager
{
	/// <summary>Reports that counter key has reached value.</summary>
	public static void CheckForAchievement(string key, int value)
	{
		Debug.Log("[Achievements] " + key + " = " + value);
	}
}
