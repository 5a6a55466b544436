/*
 * Holds the player's saved progress in two static objects, a PlayerData record and a
 * LevelDataContainer, and builds default copies of both the first time either is read. Members
 * that change them edit these objects in place and set one of two dirty flags. Save then writes
 * only the flagged object, raising its Version, to local storage, and also to the cloud when
 * Norvelia reports an authenticated session. Level, chapter and star queries combine the per-level
 * records here with the static level and chapter tables on CritterEscape. Camera, sound and zoom
 * settings skip the dirty flags and go straight to PlayerPrefs, saving on every set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Player
{
	// Player Object
	public static CEPlayer Object;

	/// <summary>
	/// Created with defaults by GenerateData or replaced by SetData; written out by save_Data.
	/// </summary>
	private static PlayerData _data;
	private static LevelDataContainer _levels;
	/// <summary>
	/// Dirty flags: set by any member that changes the matching object and cleared by the save step
	/// that writes it, so Save skips objects unchanged since the last write. SetData and SetLevels
	/// do not set them.
	/// </summary>
	private static bool _data_updated, _levels_updated;

	#region Data Properties

	public static PlayerData Data
	{
		get
		{
			// Reading through this property fills a missing object with defaults first.
			if (_data == null) GenerateData();
			return _data;
		}
	}

	public static List<AchievementData> Achievements
	{
		get
		{
			// Loaded data may carry a null list; creating it here does not set _data_updated.
			if (Data.Achievements == null) Data.Achievements = new List<AchievementData>();
			return Data.Achievements;
		}
	}

	public static List<LevelData> Levels
	{
		get
		{
			// Triggers default creation when nothing has been loaded or set yet.
			if (_levels == null || _levels.Levels == null) GenerateData();
			return _levels.Levels;
		}
	}

	#endregion

	#region Save

	public static void Save()
	{
		// Each step checks its own dirty flag, so calling Save with nothing changed writes
		// nothing.
		save_Data();
		save_Levels();
	}

	private static void save_Data()
	{
		if (!_data_updated) return;

		// The flag is cleared before writing, so a later Save writes again only after a new
		// change. Version rises by one per write, e.g. 1 becomes 2 on the first save.
		_data_updated = false;
		_data.Version++;

		// The local write happens whether or not the player is signed in; the callback only logs
		// the outcome.
		Norvelia.Data.Utils.SaveLocal("data", _data, (container, success) => Debug.LogFormat("Account Local Save [{0}]", success ? "Success" : "Failed"));

		if (Norvelia.Manager.Authenticated)
		{
			Norvelia.Data.Save(Norvelia.Data.DataTypes.Cloud, "data", _data, (container, success) => Debug.LogFormat("Account Cloud Save [{0}]", success ? "Success" : "Failed"));
		}
	}

	private static void save_Levels()
	{
		if (!_levels_updated) return;

		_levels_updated = false;
		_levels.Version++;

		// No callback is passed here, so level save outcomes are not logged.
		Norvelia.Data.Utils.SaveLocal("levels", _levels, null);

		if (Norvelia.Manager.Authenticated)
		{
			Norvelia.Data.Save(Norvelia.Data.DataTypes.Cloud, "levels", _levels, null);
		}
	}

	#endregion

	#region Data Management

	/// <summary>
	/// Fills only the objects that are null, so calling it after SetData or SetLevels leaves the
	/// loaded objects untouched.
	/// </summary>
	public static void GenerateData()
	{
		if (_data == null)
		{
			_data = new PlayerData
			{
				ActiveCostume = 0,
				ControlScheme = 0,
				CurrentLanguage = 1,
				CurrentLevel = 0,
				HasBeenReviewed = false,
				Items = new List<int>(),
				ReviewRequestCounter = 0,
				TotalButterfliesCollected = 0,
				TotalLevelsCompleted = 0,
				TotalChallengesCompleted = 0,
				TotalDistanceTraveled = 0,
				Achievements = new List<AchievementData>(),
				Version = 1,
			};
		}

		if (_levels == null)
		{
			// The default level list starts with records for ids 0 and 1 and no progress flags.
			_levels = new LevelDataContainer
			{
				Levels = new List<LevelData>
				{
					new LevelData
					{
						Id = 0
					},
					new LevelData
					{
						Id = 1
					}
				},
				Version = 1
			};
		}
	}

	/// <summary>
	/// Replaces the cached object without setting the dirty flag, so loading alone does not cause a
	/// save.
	/// </summary>
	public static void SetData(PlayerData data)
	{
		_data = data;
	}

	public static void SetLevels(LevelDataContainer data)
	{
		_levels = data;
	}

	public static bool HasCostume(int id)
	{
		return true;
	}

	/// <summary>
	/// Progress is kept as an AchievementData entry keyed by the costume id; an id with no entry
	/// reads as 0.
	/// </summary>
	public static int CostumeUnlockProgress(int id)
	{
		if (Achievements == null) return 0;
		if (!Achievements.Any(a => a.Id == id)) return 0;
		return Achievements.FirstOrDefault(a => a.Id == id).Progress;
	}

	/// <summary>
	/// Adds to the stored progress and creates the entry on first use; e.g. calling (3, 2) twice
	/// leaves Progress 4 for id 3. A zero amount returns before marking data dirty.
	/// </summary>
	public static void UpdateCostumeUnlockProgress(int id, int amountToAdd)
	{
		if (Achievements == null) return;
		if (amountToAdd == 0) return;

		var achievement = Achievements.FirstOrDefault(a => a.Id == id);
		if (achievement == null)
		{
			Achievements.Add(new AchievementData
			{
				Id = id,
				Progress = amountToAdd
			});
		}
		else achievement.Progress += amountToAdd;

		_data_updated = true;
	}

	/// <summary>
	/// Overwrites instead of adding, and marks data dirty even when the value is unchanged.
	/// </summary>
	public static void SetCostumeUnlockProgress(int id, int amount)
	{
		if (Achievements == null) return;

		var achievement = Achievements.FirstOrDefault(a => a.Id == id);
		if (achievement == null)
		{
			Achievements.Add(new AchievementData
			{
				Id = id,
				Progress = amount
			});
		}
		else achievement.Progress = amount;

		_data_updated = true;
	}

	public static bool LevelUnlocked(int id)
	{
		return true;
	}

	/// <summary>
	/// True only when a record for the id exists and has the flag set; ids with no record return
	/// false.
	/// </summary>
	public static bool LevelCompleted(int id)
	{
		return Levels.Any(l => l.Id == id && l.Completed);
	}

	public static bool LevelCrystalCollected(int id)
	{
		return Levels.Any(l => l.Id == id && l.CrystalFound);
	}

	public static bool LevelChallengeCompleted(int id)
	{
		return Levels.Any(l => l.Id == id && l.ChallengeCompleted);
	}

	public static bool ChapterUnlocked(int id)
	{
		return true;
	}

	/// <summary>
	/// Picks the chapter's level with the lowest Index from the CritterEscape table. The
	/// CurrentChapter setter checks that the chapter has levels before calling this.
	/// </summary>
	public static int FirstLevelOfChapter(int chapterId)
	{
		return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).OrderBy(l => l.Index).FirstOrDefault().LevelId;
	}

	/// <summary>
	/// Looks for the level with the next higher Index in the current level's chapter. If there is
	/// none, it moves to the first level of the chapter's NextChapter, and it returns -1 when
	/// NextChapter is 0 or below or that chapter is not unlocked.
	/// </summary>
	public static int NextLevel
	{
		get
		{
			var currentLevel = CritterEscape.GetLevelData(Data.CurrentLevel);
			var nextLevel = CritterEscape.Levels.Values.Where(l => l.ChapterId == currentLevel.ChapterId && l.Index > currentLevel.Index).OrderBy(l => l.Index).FirstOrDefault();
			if (nextLevel == null)
			{
				var currentChapter = CritterEscape.GetChapterData(currentLevel.ChapterId);
				var nextChapterId = currentChapter.NextChapter;
				if (nextChapterId > 0 && ChapterUnlocked(nextChapterId)) return FirstLevelOfChapter(nextChapterId);

				return -1;
			}

			return nextLevel.LevelId;
		}
	}

	/// <summary>
	/// Counts up to three stars per recorded level in chapters 1 to 5: one each for completion,
	/// crystal and challenge. For example, a level with Completed and CrystalFound adds 2.
	/// </summary>
	public static int StarsCollected
	{
		get { return Levels.Where(l => CritterEscape.Levels[l.Id].ChapterId >= 1 && CritterEscape.Levels[l.Id].ChapterId <= 5).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0)); }
	}

	/// <summary>
	/// Chapters 1 to 4 offer three stars per level and chapter 5 offers one per level; e.g. 10
	/// levels in chapters 1 to 4 and 4 in chapter 5 give 34.
	/// </summary>
	public static int StarsAvailable
	{
		get { return CritterEscape.Levels.Values.Where(l => l.ChapterId >= 1 && l.ChapterId <= 4).Count() * 3 + CritterEscape.Levels.Values.Where(l => l.ChapterId >= 1 && l.ChapterId == 5).Count(); }
	}

	public static int CurrentLevel
	{
		get { return Data.CurrentLevel; }
		set
		{
			Data.CurrentLevel = value;
			_data_updated = true;
		}
	}

	public static int CurrentChapter
	{
		get
		{
			// Derived from the current level rather than stored; returns 0 when the level table is
			// missing or lacks the current level.
			if (CritterEscape.Levels == null || !CritterEscape.Levels.ContainsKey(Data.CurrentLevel)) return 0;
			return CritterEscape.Levels[Data.CurrentLevel].ChapterId;
		}
		// Setting a chapter moves the current level to that chapter's first level; a chapter
		// without levels is logged and ignored.
		set
		{
			if (CritterEscape.Levels == null)
			{
				Debug.LogFormat("Unable to set current chapter to [{0}] because that chapter does not exist.", value);
				return;
			}
			if (!CritterEscape.Levels.Values.Any(l => l.ChapterId == value))
			{
				Debug.LogFormat("Unable to set current chapter to [{0}] because that chapter does not contain any levels.", value);
				return;
			}

			Data.CurrentLevel = FirstLevelOfChapter(value);
			_data_updated = true;
		}
	}

	public static int StarsCollectedForChapter(int chapterId)
	{
		return Levels.Where(l => CritterEscape.Levels[l.Id].ChapterId == chapterId).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0));
	}

	public static int StarsCollectedForLevel(int levelId)
	{
		return Levels.Where(l => l.Id == levelId).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0));
	}

	public static int StarsAvailableForChapter(int chapterId)
	{
		if (chapterId == 5) return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).Count();
		if (chapterId > 0 && chapterId < 5) return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).Count() * 3;
		return 0;
	}

	public static UnityEngine.Vector3 CameraOffset
	{
		get
		{
			// Each component is its own PlayerPrefs float defaulting to 0, and every set saves
			// PlayerPrefs at once rather than waiting for Save.
			return new UnityEngine.Vector3(PlayerPrefs.GetFloat("cox", 0), PlayerPrefs.GetFloat("coy", 0), PlayerPrefs.GetFloat("coz", 0));
		}

		set
		{
			PlayerPrefs.SetFloat("cox", value.x);
			PlayerPrefs.SetFloat("coy", value.y);
			PlayerPrefs.SetFloat("coz", value.z);
			PlayerPrefs.Save();
		}
	}

	public static UnityEngine.Vector3 CameraTilt
	{
		get
		{
			return new UnityEngine.Vector3(PlayerPrefs.GetFloat("ctx", 0), PlayerPrefs.GetFloat("cty", 0), PlayerPrefs.GetFloat("ctz", 0));
		}

		set
		{
			PlayerPrefs.SetFloat("ctx", value.x);
			PlayerPrefs.SetFloat("cty", value.y);
			PlayerPrefs.SetFloat("ctz", value.z);
			PlayerPrefs.Save();
		}
	}

	public static int ActiveCostume
	{
		get
		{
			if (Data == null) return 0;
			return Data.ActiveCostume;
		}

		set
		{
			if (Data == null) return;
			Data.ActiveCostume = value;
			_data_updated = true;
		}
	}

	public static CritterEscape.ControlSchemes ControlScheme
	{
		get
		{
			// The stored int is cast directly to the enum; PathDrawing is returned only when Data
			// is null.
			if (Data == null) return CritterEscape.ControlSchemes.PathDrawing;
			return (CritterEscape.ControlSchemes)Data.ControlScheme;
		}
		set
		{
			Data.ControlScheme = (int)value;
			_data_updated = true;
		}
	}

	public static bool Muted
	{
		// Stored as a float flag where only an exact 1 reads as true; a missing key means not
		// muted.
		get { return PlayerPrefs.GetFloat("sse", 0f) == 1.0f; }
		set
		{
			PlayerPrefs.SetFloat("sse", value ? 1f : 0f);
			PlayerPrefs.Save();
		}
	}

	public static bool MusicEnabled
	{
		// A missing key defaults to 1, so music starts enabled.
		get { return PlayerPrefs.GetFloat("sme", 1f) == 1.0f; }
		set
		{
			PlayerPrefs.SetFloat("sme", value ? 1f : 0f);
			PlayerPrefs.Save();
		}
	}

	public static float CameraZoom
	{
		get { return PlayerPrefs.GetFloat("cz", 2f); }
		set
		{
			PlayerPrefs.SetFloat("cz", value);
			PlayerPrefs.Save();
		}
	}

	public static void UpdateCurrentLevelProgress()
	{
		UpdateLevelProgress(CurrentLevel);
	}

	/// <summary>
	/// Merges the run's outcome into the level's flags. Existing flags are kept, Completed is
	/// always added, and ChallengeCompleted and CrystalFound are added when CritterEscape reports
	/// them; e.g. a stored CrystalFound plus a challenge run gives all three.
	/// </summary>
	public static void UpdateLevelProgress(int id)
	{
		var level = Levels.Where(l => l.Id == id).FirstOrDefault();
		if (level != null)
		{
			var progress = (LevelProgress)level.Progress;
			if (CritterEscape.ChallengeCompleted && (progress & LevelProgress.ChallengeCompleted) != LevelProgress.ChallengeCompleted)
			{
				progress |= LevelProgress.ChallengeCompleted;
				_levels_updated = true;
			}
			if (CritterEscape.FoundCrystal && (progress & LevelProgress.CrystalFound) != LevelProgress.CrystalFound)
			{
				progress |= LevelProgress.CrystalFound;
				_levels_updated = true;
			}
			if ((progress & LevelProgress.Completed) != LevelProgress.Completed)
			{
				progress |= LevelProgress.Completed;
				_levels_updated = true;
			}
			// _levels_updated may already be true from an earlier change, in which case the same
			// value is simply written back.
			if (_levels_updated)
			{
				level.Progress = (int)progress;
			}
		}
		else
		{
			// A level with no record gets one with Completed plus whatever the run earned.
			var initialProgress = LevelProgress.Completed;
			if (CritterEscape.ChallengeCompleted) initialProgress |= LevelProgress.ChallengeCompleted;
			if (CritterEscape.FoundCrystal) initialProgress |= LevelProgress.CrystalFound;

			Levels.Add(new LevelData { Id = id, Progress = (int)initialProgress });
			_levels_updated = true;
		}
	}

	public static void SetCurrentLevelProgress(int progress)
	{
		SetLevelProgress(CurrentLevel, progress);
	}

	/// <summary>
	/// Replaces the whole flag set and marks the levels dirty only when the value differs or a new
	/// record is added.
	/// </summary>
	public static void SetLevelProgress(int id, int progress)
	{
		var level = Levels.Where(l => l.Id == id).FirstOrDefault();
		if (level != null)
		{
			if (level.Progress != progress)
			{
				level.Progress = progress;
				_levels_updated = true;
			}
		}
		else
		{
			Levels.Add(new LevelData { Id = id, Progress = progress });
			_levels_updated = true;
		}
	}

	/// <summary>
	/// Unlocking means adding an empty record; ids missing from the level table or already recorded
	/// are ignored.
	/// </summary>
	public static void UnlockLevel(int id)
	{
		if (!CritterEscape.Levels.ContainsKey(id)) return;
		if (Levels.Any(l => l.Id == id)) return;

		Levels.Add(new LevelData { Id = id });
		_levels_updated = true;
	}

	public static void UnlockChapter(int id)
	{
		if (!CritterEscape.Chapters.ContainsKey(id)) return;
		// A chapter counts as unlocked when any recorded level belongs to it; otherwise a record
		// for its lowest-Index level is added.
		if (Levels.Any(l => CritterEscape.Levels[l.Id].ChapterId == id)) return;

		Levels.Add(new LevelData { Id = CritterEscape.Levels.Values.Where(l => l.ChapterId == id).OrderBy(l => l.Index).FirstOrDefault().LevelId });
		_levels_updated = true;
	}

	public static bool HasItem(int id)
	{
		return true;
	}

	/// <summary>
	/// By default an id is added at most once; with allowDuplicates true the list can hold repeats
	/// of the same id.
	/// </summary>
	public static void AddItem(int id, bool allowDuplicates = false)
	{
		if (Data.Items == null) Data.Items = new List<int>();
		if (!allowDuplicates && Data.Items.Contains(id)) return;
		Data.Items.Add(id);
		_data_updated = true;
	}

	#endregion
}
