using System;
using System.Collections.Generic;

/// <summary>
/// The player's account record, saved under container "data". Version comes from the SDK's
/// Norvelia.Core.Client.Object and rises once per save.
/// </summary>
public class PlayerData : Norvelia.Core.Client.Object
{
	public int ActiveCostume;
	public int ControlScheme;
	public int CurrentLanguage;
	public int CurrentLevel;
	public bool HasBeenReviewed;
	public List<int> Items;
	public int ReviewRequestCounter;
	public int TotalButterfliesCollected;
	public int TotalLevelsCompleted;
	public int TotalChallengesCompleted;
	public float TotalDistanceTraveled;
	public List<AchievementData> Achievements;
}

/// <summary>
/// The level records, saved under container "levels".
/// </summary>
public class LevelDataContainer : Norvelia.Core.Client.Object
{
	public List<LevelData> Levels;
}

/// <summary>
/// Progress toward one costume's unlock, keyed by the costume id.
/// </summary>
public class AchievementData
{
	public int Id;
	public int Progress;
}

/// <summary>
/// The bits of LevelData.Progress.
/// </summary>
[Flags]
public enum LevelProgress
{
	Completed = 1,
	CrystalFound = 2,
	ChallengeCompleted = 4
}

/// <summary>
/// The save-record side of LevelData: one level's id and its progress bits.
/// </summary>
public partial class LevelData
{
	public int Id;
	public int Progress;

	public LevelData()
	{
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool Completed { get { return (Progress & (int)LevelProgress.Completed) != 0; } }

	[Newtonsoft.Json.JsonIgnore]
	public bool CrystalFound { get { return (Progress & (int)LevelProgress.CrystalFound) != 0; } }

	[Newtonsoft.Json.JsonIgnore]
	public bool ChallengeCompleted { get { return (Progress & (int)LevelProgress.ChallengeCompleted) != 0; } }
}
