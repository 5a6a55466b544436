using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game class both generations of the code call: content metadata, the flow between screens and
/// levels, audio, settings and the state of the current run. Where an older name and a newer one hold
/// the same fact, the newer store (Player, PlayerPrefs) keeps it and the older name reads and writes
/// through it. Members typed by the in-level classes are in CritterEscape.Play.cs.
/// </summary>
public static partial class CritterEscape
{
	// PathDrawing is 0 and the D-pad choice of the new settings screens is 1 (the floating pad).
	public enum ControlSchemes { PathDrawing, Joystick, JoystickFixed, DPadLeft, DPadRight }

	public enum ChallengeTypes { Training, Bully, Speedy, Sneaky, Showoff, Risky, Heroic, Greedy, Clever, Butterflies, Bonus }

	public enum ProductionAPIs { Standard, BEMOBI }

	#region Metadata

	static Dictionary<int, LevelMetadata> levels;
	static Dictionary<int, ChapterMetadata> chapters;
	static Dictionary<int, CostumeMetadata> costumes;

	/// <summary>Every level by its id (Resources/Metadata.json, loaded once).</summary>
	public static Dictionary<int, LevelMetadata> Levels { get { LoadMetadata(); return levels; } }

	public static Dictionary<int, ChapterMetadata> Chapters { get { LoadMetadata(); return chapters; } }

	public static Dictionary<int, CostumeMetadata> Costumes { get { LoadMetadata(); return costumes; } }

	public static LevelMetadata GetLevelData(int levelId)
	{
		LevelMetadata meta;
		return Levels.TryGetValue(levelId, out meta) ? meta : null;
	}

	public static ChapterMetadata GetChapterData(int chapterId)
	{
		ChapterMetadata meta;
		return Chapters.TryGetValue(chapterId, out meta) ? meta : null;
	}

	static void LoadMetadata()
	{
		if (levels != null) return;

		TextAsset file = Resources.Load<TextAsset>("Metadata");
		GameMetadata data = file != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<GameMetadata>(file.text) : null;
		if (data == null)
		{
			Debug.LogError("Failed to load the game metadata [Resources/Metadata].");
			data = new GameMetadata();
		}

		chapters = (data.Chapters ?? new List<ChapterMetadata>()).ToDictionary(c => c.Id);
		costumes = (data.Costumes ?? new List<CostumeMetadata>()).ToDictionary(c => c.Id);
		levels = (data.Levels ?? new List<LevelMetadata>()).ToDictionary(l => l.LevelId);
	}

	/// <summary>The place (0-based) of the current level inside its chapter.</summary>
	public static int GetAdjustedIndex()
	{
		return GetAdjustedIndex(CurrentLevel);
	}

	/// <summary>The place (0-based) of level number levelId inside its chapter.</summary>
	public static int GetAdjustedIndex(int levelId)
	{
		LevelMetadata meta = GetLevelData(levelId);
		return meta != null ? meta.Index - 1 : 0;
	}

	/// <summary>Stars earned over every level.</summary>
	public static int GetAchievementCount()
	{
		return global::Player.Levels.Where(l => Levels.ContainsKey(l.Id)).Sum(l => global::Player.StarsCollectedForLevel(l.Id));
	}

	static Dictionary<string, Dictionary<string, int>> levelRecords;
	static int levelRecordsFrame = -1;

	/// <summary>
	/// The older screens' view of Player's level records: "L" + level id gives "A" (stars earned) and
	/// "C" (1 when completed). Rebuilt at most once a frame.
	/// </summary>
	public static Dictionary<string, Dictionary<string, int>> LevelData
	{
		get
		{
			if (levelRecords == null || levelRecordsFrame != Time.frameCount)
			{
				levelRecords = new Dictionary<string, Dictionary<string, int>>();
				foreach (int id in Levels.Keys)
				{
					levelRecords["L" + id] = new Dictionary<string, int>
					{
						{ "A", global::Player.StarsCollectedForLevel(id) },
						{ "C", global::Player.LevelCompleted(id) ? 1 : 0 }
					};
				}
				levelRecordsFrame = Time.frameCount;
			}
			return levelRecords;
		}
	}

	#endregion

	#region Start, settings and facts kept by Player

	/// <summary>Set once per launch by the loading screen.</summary>
	public static bool Initialized;

	public static bool AllLevelsArePlayable;

	public static ProductionAPIs ProductionAPI = ProductionAPIs.Standard;

	public static ControlSchemes ControlScheme
	{
		get { return global::Player.ControlScheme; }
		set { global::Player.ControlScheme = value; }
	}

	public static int CurrentLevel
	{
		get { return global::Player.CurrentLevel; }
		set { global::Player.CurrentLevel = value; }
	}

	public static int CurrentChapter
	{
		get { return global::Player.CurrentChapter; }
		set { global::Player.CurrentChapter = value; }
	}

	public static int CurrentZone;

	public static int CurrentPrologueLevel;

	public static int LastLevelPlayed;

	public static int LevelFailCount;

	public static Norvelia.Core.Shared.Models.Client.Languages CurrentLanguage
	{
		get { return Norvelia.Localization.CurrentLanguage; }
	}

	public static bool Setting_MusicEnabled
	{
		get { return global::Player.MusicEnabled; }
		set
		{
			global::Player.MusicEnabled = value;
			if (game != null) game.ActiveTheme.volume = value ? 1f : 0f;
		}
	}

	public static bool Setting_SwipeEnabled = true;

	public static bool Setting_FixedDPad;

	public static void ToggleMusic()
	{
		Setting_MusicEnabled = !Setting_MusicEnabled;
	}

	public static void ToggleSound()
	{
		global::Player.Muted = !global::Player.Muted;
		AudioListener.volume = global::Player.Muted ? 0f : 1f;
	}

	/// <summary>The Grassy Hill items 1 to 3, kept in Player's items.</summary>
	public static bool GHP1 { get { return HasGrassyHillItem(1); } set { if (value) global::Player.AddItem(1); } }
	public static bool GHP2 { get { return HasGrassyHillItem(2); } set { if (value) global::Player.AddItem(2); } }
	public static bool GHP3 { get { return HasGrassyHillItem(3); } set { if (value) global::Player.AddItem(3); } }

	static bool HasGrassyHillItem(int id)
	{
		return global::Player.Data.Items != null && global::Player.Data.Items.Contains(id);
	}

	public static int TotalButterfliesCollected
	{
		get { return global::Player.Data.TotalButterfliesCollected; }
		set { global::Player.Data.TotalButterfliesCollected = value; }
	}

	public static float TotalDistanceTraveled
	{
		get { return global::Player.Data.TotalDistanceTraveled; }
		set { global::Player.Data.TotalDistanceTraveled = value; }
	}

	/// <summary>The in-level critter's hat: the Hat name of Player's active costume.</summary>
	public static string ActiveHat
	{
		get
		{
			CostumeMetadata meta;
			return Costumes.TryGetValue(global::Player.ActiveCostume, out meta) && meta.Hat != null ? meta.Hat : "Basic";
		}
		set
		{
			CostumeMetadata meta = Costumes.Values.FirstOrDefault(c => c.Hat == value);
			if (meta != null && meta.Id != global::Player.ActiveCostume) global::Player.ActiveCostume = meta.Id;
		}
	}

	public static void SaveGameData()
	{
		global::Player.Save();
	}

	#endregion

	#region The current run

	public static bool GameplayActive;
	public static bool GameplayEnded;
	public static bool Alarmed;
	public static int AlarmsCanceledByPickups;
	public static bool ContinueMoving;
	public static bool LevelFadeIn;
	public static float LevelFadeAlpha;
	public static float SleepDistance;
	public static float EnemyViewMod = 1f;
	public static float TimeLevelStarted;
	public static float TimeLevelPaused;

	/// <summary>Whether this run found the level's crystal (older name: FoundHiddenItem).</summary>
	public static bool FoundHiddenItem;
	public static bool FoundCrystal { get { return FoundHiddenItem; } set { FoundHiddenItem = value; } }

	/// <summary>Whether this run completed the challenge (older name: HasCompletedChallenge).</summary>
	public static bool HasCompletedChallenge;
	public static bool ChallengeCompleted { get { return HasCompletedChallenge; } set { HasCompletedChallenge = value; } }

	public static bool HasFailedChallenge;
	public static bool HasDisplayedPromoAd;
	public static bool HasShownControlSelection;
	public static bool IsPlayingNonLevelTheme;
	public static bool LastBonusCrystalCollected;

	public static int PickupsCollected;
	public static int TotalPickups;
	public static int TotalPickupsCollected;
	public static int GhostPickupsCollected;
	public static int GaseousPickupsCollected;
	public static int FlashPickupsCollected;
	public static int RampagePickupsCollected;
	public static int EnemiesDefeated;
	public static int TotalEnemies;
	public static int TimesSeenByEnemies;
	public static int RescuedCritters;
	public static int TrappedCritters;
	public static int LostCritters;
	public static int ButterfliesCollected;
	public static int BonusTacosCollected;
	public static int BonusTacosTotal;
	public static int PrologueTacos;

	public static Vector2 DTouch;
	public static Vector2 DFocus;
	public static float DMagnitude;

	/// <summary>Crystals earned in play and bought in the store, kept in the PreviewLabs prefs ("PCE", "PCP").</summary>
	public static int PlayerCrystalsEarned { get { return PreviewLabs.PlayerPrefs.GetInt("PCE"); } set { PreviewLabs.PlayerPrefs.SetInt("PCE", value); } }
	public static int PlayerCrystalsPurchased { get { return PreviewLabs.PlayerPrefs.GetInt("PCP"); } set { PreviewLabs.PlayerPrefs.SetInt("PCP", value); } }
	public static int PlayerCrystals { get { return PlayerCrystalsEarned + PlayerCrystalsPurchased; } }

	public static bool NewAdsExist;

	/// <summary>The screen size the old layout was made for, and the step per pixel of this screen.</summary>
	public static Vector2 BaseResolution = new Vector2(1024f, 768f);
	public static Vector2 InverseResolution { get { return new Vector2(1f / Screen.width, 1f / Screen.height); } }

	public static Rect ChallengeStarTexture;

	public static GameObject PlayerPrefab { get { return ResourceManager.GetPrefab("Player"); } }
	public static GameObject PlayerGHPrefab { get { return ResourceManager.GetPrefab("PlayerGH"); } }
	public static GameObject PoofPrefab { get { return ResourceManager.GetPrefab("Poof"); } }

	public static bool AndroidBillingIsSupported;

	/// <summary>The store's products as the billing plug-in lists them (StoreMenu shows those whose id holds "crystals"); empty while no store has answered a product request.</summary>
	public static List<IAPProduct> ShopProducts = new List<IAPProduct>();

	/// <summary>What the game sells: the crystal packs (StoreMenu.GetAmountForSKU) and the chapters (ChapterSelect).</summary>
	static readonly string[] ProductIds =
	{
		"torlanex.critterescape.200crystals", "torlanex.critterescape.500crystals",
		"torlanex.critterescape.2000crystals", "torlanex.critterescape.5000crystals",
		"kizstudios.critterescape.chapter2", "kizstudios.critterescape.chapter3", "kizstudios.critterescape.chapter4"
	};

	/// <summary>Asks the billing plug-in whether billing is supported and, if so, for the products the game sells.</summary>
	static void RequestProducts()
	{
		IAP.init(supported =>
		{
			AndroidBillingIsSupported = supported;
			if (supported) IAP.requestProductData(ProductIds, products => ShopProducts = products);
		});
	}

	/// <summary>The Facebook reward was given ("FFBC" in the PreviewLabs prefs, saved by ChapterSelect).</summary>
	public static bool HasObtainedFreeCrystalsFromFacebook { get { return PreviewLabs.PlayerPrefs.GetInt("FFBC") == 1; } set { PreviewLabs.PlayerPrefs.SetInt("FFBC", value ? 1 : 0); } }

	public static bool IsPreLevel;
	public static bool IsBonus;
	public static bool GotAchievement;

	#endregion

	#region Screens and levels

	/// <summary>The old-style menu shown when the "MainMenu" scene starts.</summary>
	public static string DefaultMenu = "StartMenu";

	public static string CutsceneToLoad;
	public static bool IsMediaCutscene;

	static Type activeMenu;

	/// <summary>Menu names that stand for screens the game holds under another name; each is handed the menu that was open.</summary>
	static readonly Dictionary<string, Action<Type>> ScreensByOtherName = new Dictionary<string, Action<Type>>
	{
		{ "NONE", opener => { } },
		{ "AboutPage", opener => SceneManager.LoadScene("UI_About") },
		{ "MediaMenu", opener => SceneManager.LoadScene("UI_Media") },
		{ "CustomizationMenu", opener => SceneManager.LoadScene("UI_Costumes") },
		{ "SettingsMenu", opener => Modal_Settings.Show(() => DisplayMenu(opener != null ? opener.Name : "NONE")) },
		{ "SelectController", opener => Modal_Prologue_ControlSelect.Show(OnControlSelected) },
	};

	/// <summary>
	/// Shows an old-style menu by name: the current one closes (its static Close), and a class of
	/// that name in the game opens the way its static Setup and instance loop expect. Names that
	/// stand for screens the game holds under another name open those ("NONE" only closes); the
	/// settings modal shows the menu that opened it again when it closes. An unknown name is logged
	/// and the current menu stays.
	/// </summary>
	public static void DisplayMenu(string name)
	{
		Action<Type> other;
		bool byOtherName = ScreensByOtherName.TryGetValue(name, out other);
		Type type = typeof(CritterEscape).Assembly.GetType(name);
		MethodInfo setup = type != null ? type.GetMethod("Setup", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) : null;
		if (!byOtherName && (type == null || setup == null || !typeof(MonoBehaviour).IsAssignableFrom(type)))
		{
			Debug.LogErrorFormat("Cannot display menu [{0}]: there is no such screen in this build.", name);
			return;
		}

		Type opener = activeMenu;
		if (activeMenu != null)
		{
			MethodInfo close = activeMenu.GetMethod("Close", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
			activeMenu = null;
			if (close != null) close.Invoke(null, null);
		}

		if (byOtherName)
		{
			other(opener);
			return;
		}

		setup.Invoke(null, null);
		Game.gameObject.AddComponent(type);
		activeMenu = type;
	}

	/// <summary>After the first control choice the level goes on as LevelScript does when it was already made.</summary>
	static void OnControlSelected()
	{
		HasShownControlSelection = true;
		if (ActiveLevelScript == null) return;
		ActiveLevelScript.SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
		DisplayMenu("PrologueHUD");
	}

	/// <summary>
	/// Opens level levelId (one-based level number; 0 is the prologue) in its scene "Level_{id}".
	/// </summary>
	public static void LoadLevel(int levelId)
	{
		if (GetLevelData(levelId) == null)
		{
			Debug.LogErrorFormat("Cannot load level [{0}]: there is no such level.", levelId);
			return;
		}

		CurrentLevel = levelId;
		FoundCrystal = false;
		ChallengeCompleted = false;
		HasFailedChallenge = false;
		LastBonusCrystalCollected = false;
		PickupsCollected = TotalPickups = BonusTacosCollected = BonusTacosTotal = PrologueTacos = Pickup_Present.scid = BonusTaco.scid = ProTaco.scid = 0;
		EnemiesDefeated = TotalEnemies = TimesSeenByEnemies = 0;
		SceneManager.LoadScene(LevelSceneName(levelId));
	}

	public static string LevelSceneName(int levelId)
	{
		return "Level_" + levelId;
	}

	public static void ReloadLevel()
	{
		LoadLevel(CurrentLevel);
	}

	public static void NextLevel()
	{
		int next = global::Player.NextLevel;
		if (next < 0) ReturnToChapterSelect();
		else LoadLevel(next);
	}

	public static void ReturnToStartMenu()
	{
		DefaultMenu = "StartMenu";
		SceneManager.LoadScene("MainMenu");
	}

	public static void ReturnToChapterSelect()
	{
		DefaultMenu = "ChapterSelect";
		SceneManager.LoadScene("MainMenu");
	}

	public static void ReturnToLevelSelect()
	{
		DefaultMenu = "LevelSelect";
		SceneManager.LoadScene("MainMenu");
	}

	/// <summary>Plays a movie in the cutscene scene (CutsceneManager).</summary>
	public static void LoadCutScene(string movie)
	{
		CutsceneToLoad = movie;
		DisplayMenu("NONE");
		SceneManager.LoadScene("Cutscene");
	}

	/// <summary>Shows a native alert through the alert plug-in; its button raises EtceteraAndroidManager.alertButtonClickedEvent.</summary>
	public static void ShowAlert(string title, string message, string button)
	{
		EtceteraAndroidManager.ShowAlert(title, message, button);
	}

	public static void CompleteCarnivalActivity(string activityId)
	{
		Debug.LogFormat("Activity completed [{0}]", activityId);
	}

	public static void ResetPurchases()
	{
		PlayerCrystalsPurchased = 0;
	}

	#endregion

	#region Audio

	static CritterEscapeGame game;

	/// <summary>The object kept across scene loads that carries the theme and sound sources.</summary>
	public static CritterEscapeGame Game
	{
		get
		{
			if (game == null)
			{
				GameObject obj = new GameObject("CritterEscape");
				obj.AddComponent<CritterEscapeGame>();
			}
			return game;
		}
	}

	internal static void Register(CritterEscapeGame instance)
	{
		if (game != null && game != instance) return;
		game = instance;
		RequestProducts();
		UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
		instance.ActiveTheme = instance.gameObject.AddComponent<AudioSource>();
		instance.ActiveTheme.loop = true;
		instance.ActiveTheme.playOnAwake = false;
		instance.SoundEffects = instance.gameObject.AddComponent<AudioSource>();
		instance.SoundEffects.playOnAwake = false;
	}

	public static AudioSource ActiveTheme { get { return Game.ActiveTheme; } }

	/// <summary>Plays clip as the looping theme (null stops it); the same clip keeps playing.</summary>
	public static void SetTheme(AudioClip clip)
	{
		AudioSource theme = ActiveTheme;
		if (clip == null)
		{
			theme.Stop();
			theme.clip = null;
			return;
		}

		theme.volume = Setting_MusicEnabled ? 1f : 0f;
		if (theme.clip == clip && theme.isPlaying) return;

		theme.clip = clip;
		theme.Play();
	}

	public static void SetThemeToMain()
	{
		SetTheme(ResourceManager.GetAudioClip("main_theme"));
	}

	/// <summary>The current chapter's level theme.</summary>
	public static void SetThemeToBase()
	{
		IsPlayingNonLevelTheme = false;
		SetTheme(ResourceManager.GetAudioClip("level_theme_" + CurrentChapter));
	}

	public static void PlaySound(AudioClip clip, Vector3 position)
	{
		PlaySound(clip, position, 1f);
	}

	public static void PlaySound(AudioClip clip, float volume)
	{
		PlaySound(clip, Vector3.zero, volume);
	}

	public static void PlaySound(AudioClip clip, Vector3 position, float volume)
	{
		if (clip == null) return;
		Game.SoundEffects.PlayOneShot(clip, volume);
	}

	public static AudioClip sClick { get { return ResourceManager.GetAudioClip("click"); } }
	public static AudioClip sPurchase { get { return ResourceManager.GetAudioClip("purchase"); } }
	public static AudioClip sChallengeComplete { get { return ResourceManager.GetAudioClip("challenge_complete"); } }
	public static AudioClip sEndLevelDoor { get { return ResourceManager.GetAudioClip("end_level_door"); } }
	public static AudioClip sLevelFailed { get { return ResourceManager.GetAudioClip("level_failed"); } }
	public static AudioClip sMightyMuckTheme { get { return ResourceManager.GetAudioClip("mightymuck_loop"); } }
	public static AudioClip sClownTheme { get { return ResourceManager.GetAudioClip("clown_theme"); } }
	public static AudioClip sCowboyTheme { get { return ResourceManager.GetAudioClip("cowboy_theme"); } }
	public static AudioClip sFruitTheme { get { return ResourceManager.GetAudioClip("fruit_theme"); } }
	public static AudioClip sHeadphonesTheme { get { return ResourceManager.GetAudioClip("headphones_theme"); } }
	public static AudioClip sTophatTheme { get { return ResourceManager.GetAudioClip("tophat_theme"); } }
	public static AudioClip sVikingTheme { get { return ResourceManager.GetAudioClip("viking_theme"); } }
	public static AudioClip sNinjetteTheme { get { return ResourceManager.GetAudioClip("ninjette_theme"); } }
	public static AudioClip sBrutusTheme { get { return ResourceManager.GetAudioClip("brutus_theme"); } }
	public static AudioClip sHolidayTheme { get { return ResourceManager.GetAudioClip("holiday_theme"); } }
	public static AudioClip sPirateTheme { get { return ResourceManager.GetAudioClip("pirate_theme"); } }

	#endregion
}

/// <summary>
/// The game object kept across scene loads (named "CritterEscape"): it carries the theme and sound
/// sources and the old-style menus. Placed in the old "MainMenu" scene with ShowDefaultMenu set, it
/// shows CritterEscape.DefaultMenu when that scene starts.
/// </summary>
public class CritterEscapeGame : MonoBehaviour
{
	public AudioSource ActiveTheme;
	public AudioClip LastActiveTheme;
	public AudioSource SoundEffects;

	public bool ShowDefaultMenu;

	void Awake()
	{
		CritterEscape.Register(this);
	}

	/// <summary>The old build's start: the SDK and the saved player as the loading screen has them, then the default menu.</summary>
	IEnumerator Start()
	{
		if (!ShowDefaultMenu) yield break;
		if (!ServerManager.Initialized) ServerManager.Init();
		while (!ServerManager.Initialized) yield return null;
		CritterEscape.DisplayMenu(CritterEscape.DefaultMenu);
	}
}
