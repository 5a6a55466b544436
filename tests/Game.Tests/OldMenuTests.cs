/*
 * Exercises the older sprite menus reached through the MainMenu scene: the title screen, crystal
 * store, chapter select, level select and the between-levels results. OpenOldMenu chooses the menu
 * by setting CritterEscape.DefaultMenu before loading, waits for ServerManager and lets two frames
 * pass, while StartOldWay goes through InitGame until the title exists. Input is given as clicks
 * on sprite centres through TapSprite. Tests that change static game state, the log handler or
 * store positions put them back in finally blocks so that later tests start from the usual values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The old sprite-GUI menus, opened through the old "MainMenu" scene and tapped on their sprites.</summary>
	public class OldMenuTests : Fixture
	{
		/// <summary>Clicks the centre of a sprite: ScreenPosition counts y from the top, Input.mousePosition from the bottom.</summary>
		static void TapSprite(Sprite sprite)
		{
			Vector2 centre = sprite.ScreenPosition.center;
			// For example, on a screen 1080 high, a sprite centred 100 from the top is clicked at
			// y 980.
			EngineHost.Click(centre.x, Screen.height - centre.y);
			EngineHost.RunFrames(3);
		}

		static void OpenOldMenu(string name)
		{
			// This is set before the load because the scene opens whichever menu is named here.
			CritterEscape.DefaultMenu = name;
			EngineHost.LoadScene("MainMenu");
			RunUntil(() => ServerManager.Initialized);
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void TitleScreenFansTheGearOpensItsMenusAndPlaysTheIntroOnFirstPlay()
		{
			// First play is forced so that the Play tap at the end leads to the Cutscene scene.
			HelpScreen.IsFirstPlay = true;
			OpenOldMenu("StartMenu");
			Assert.True(StartMenu.Instance != null);

			// Info's rest position is kept to show afterwards that the gear moved it to the left.
			Rect infoAtRest = StartMenu.ButtonInfo.ScreenPosition;
			TapSprite(StartMenu.ButtonGear);
			EngineHost.RunFrames(20);
			Assert.Equal(1, PreviewLabs.PlayerPrefs.GetInt("GEAR"));
			Assert.False(StartMenu.IsShowingGearExclamation);
			Assert.True(StartMenu.ButtonInfo.ScreenPosition.x < infoAtRest.x);
			Assert.True(StartMenu.ButtonCrystal.ScreenPosition.x > StartMenu.ButtonMedia.ScreenPosition.x);
			TapSprite(StartMenu.ButtonCrystal); // only thumps
			Assert.True(StartMenu.ButtonCrystal.Scale > 1f);

			// Info leaves the old menus for UI_About, so the title is reopened below.
			TapSprite(StartMenu.ButtonInfo);
			Assert.Equal("UI_About", EngineHost.ActiveSceneName);

			OpenOldMenu("StartMenu");
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			EngineHost.InternetReachability = NetworkReachability.NotReachable;
			TapSprite(StartMenu.ButtonMoreMuck); // more games needs the network: only an alert
			// Reachability is restored right after the tap so the later steps have the network
			// again.
			EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			EngineHost.Logged -= onLog;
			Assert.Contains(logs, m => m.StartsWith("[Alert] No internet connection!"));
			Assert.True(StartMenu.Instance != null);
			TapSprite(StartMenu.ButtonMoreMuck); // online: "MoreMuckMenu" has no screen, so the title stays
			Assert.True(StartMenu.Instance != null);

			TapSprite(StartMenu.ButtonGear);
			EngineHost.RunFrames(20);
			TapSprite(StartMenu.ButtonOptions);
			EngineHost.RunFrames(30);
			// The settings modal takes the title's place while it is open, and Close brings the
			// title back.
			Assert.True(Modal_Settings.instance != null && StartMenu.Instance == null);
			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(30);
			Assert.True(Modal_Settings.instance == null && StartMenu.Instance != null);

			TapSprite(StartMenu.ButtonStore);
			EngineHost.RunFrames(2);
			Assert.True(StoreMenu.Instance != null);
			Assert.True(StartMenu.Instance == null);

			OpenOldMenu("StartMenu");
			// Escape on the title sets QuitRequested, yet the title still takes the Play tap that
			// follows.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrames(1);
			Assert.True(EngineHost.QuitRequested);

			TapSprite(StartMenu.ButtonPlay);
			EngineHost.RunFrames(15);
			Assert.Equal("Cutscene", EngineHost.ActiveSceneName);
		}

		/// <summary>The old build's start: InitGame, then the title once the SDK and the saved player are in.</summary>
		internal static void StartOldWay()
		{
			CritterEscape.DefaultMenu = "StartMenu"; // as at launch (other tests move it)
			EngineHost.LoadScene("InitGame");
			RunUntil(() => StartMenu.Instance != null);
		}

		[Fact]
		public void CrystalStorePagesItsPacksCreditsOnlyAPaidPurchaseAndGoesBack()
		{
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			try
			{
				// activePage and the pack positions are static on StoreMenu, so they are reset
				// both before and after this test.
				StoreMenu.ResetPositions();
				StartOldWay();
				TapSprite(StartMenu.ButtonStore);
				EngineHost.RunFrames(30);
				Assert.Equal(4, StoreMenu.Containers.Count);
				Assert.Equal(1f, StoreMenu.activePage);

				// Drag one page to the left from a point above the packs: the next pack settles in the middle.
				float y = Screen.height - 250f * GUIAtlas.AspectY;
				float x = Screen.width * 0.5f;
				// The drag goes left by Screen.width × StoreMenu.dMod, and after 60 frames
				// activePage has moved from 1 to 2.
				Host.Commands.Drag(x, y, x - Screen.width * StoreMenu.dMod, y, 10);
				EngineHost.RunFrames(60);
				Assert.Equal(2f, StoreMenu.activePage);

				int before = CritterEscape.PlayerCrystals;
				// Until StorePaysPurchases is set, a purchase fails: the alert shows, the crystal
				// count stays the same, and the error panel stays up until its Okay button is
				// pressed.
				TapSprite(StoreMenu.Containers["torlanex.critterescape.2000crystals"]);
				EngineHost.RunFrames(2);
				Assert.Contains(logs, m => m.StartsWith("[Alert] Transaction Failed"));
				Assert.Equal(before, CritterEscape.PlayerCrystals);
				Assert.True(StoreMenu.ShowingErrorPanel);
				Assert.True(EtceteraAndroidManager.ClickAlertButton("Okay"));
				Assert.False(StoreMenu.ShowingErrorPanel);

				// Once the store pays, the same pack adds exactly 2000 crystals.
				EngineHost.StorePaysPurchases = true;
				TapSprite(StoreMenu.Containers["torlanex.critterescape.2000crystals"]);
				EngineHost.RunFrames(2);
				Assert.Equal(before + 2000, CritterEscape.PlayerCrystals);

				Assert.True(EtceteraAndroidManager.ClickAlertButton("Okay"));
				TapSprite(StoreMenu.ButtonBack);
				EngineHost.RunFrames(15);
				Assert.True(StartMenu.Instance != null);
				Assert.True(StoreMenu.Instance == null);
			}
			finally
			{
				EngineHost.Logged -= onLog;
				StoreMenu.ResetPositions();
			}
		}

		[Fact]
		public void ChapterSelectGivesTheFacebookCrystalsOnceSellsALockedChapterAndOpensItsLevels()
		{
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			try
			{
				// Cleared so the like reward can be claimed once here; the finally block clears it
				// again.
				CritterEscape.HasObtainedFreeCrystalsFromFacebook = false;
				CritterEscape.CurrentChapter = 0;
				OpenOldMenu("ChapterSelect");
				Assert.False(ChapterSelect.ChapterLocks[1]);
				Assert.True(ChapterSelect.ChapterLocks[2]);

				int before = CritterEscape.PlayerCrystals;
				TapSprite(ChapterSelect.FacebookLikeButton);
				EngineHost.RunFrames(15);
				// The first like adds 50 crystals and stores FFBC as 1.
				Assert.Equal(before + 50, CritterEscape.PlayerCrystals);
				Assert.Equal(1, PreviewLabs.PlayerPrefs.GetInt("FFBC"));
				Launch(Server); // the reward and the crystals outlast a new start
				OpenOldMenu("ChapterSelect");
				// A second like after the relaunch adds nothing and opens no further URL, so
				// OpenedUrls still holds exactly one.
				TapSprite(ChapterSelect.FacebookLikeButton);
				EngineHost.RunFrames(15);
				Assert.Equal(before + 50, CritterEscape.PlayerCrystals);
				Assert.Single(EngineHost.OpenedUrls);

				CritterEscape.CurrentChapter = 2; // the page it opens on
				OpenOldMenu("ChapterSelect");
				// The active-page marker must sit over page 2's marker, compared to two decimal
				// places.
				Assert.Equal(ChapterSelect.InactivePageSprites[2].ScreenPosition.center.x, ChapterSelect.ImgActivePage.ScreenPosition.center.x, 2);
				TapSprite(ChapterSelect.ChapterCtnrSprites[2]);
				EngineHost.RunFrames(20);
				// A tap on locked chapter 2 tries to buy it; with no paying store the purchase
				// fails and the chapter stays locked.
				Assert.Contains(logs, m => m.Contains("Transaction Failed"));
				Assert.True(ChapterSelect.ChapterLocks[2]);

				EngineHost.StorePaysPurchases = true;
				TapSprite(ChapterSelect.ChapterCtnrSprites[2]);
				EngineHost.RunFrames(20);
				// A paid purchase stores CHP2 as 1 and unlocks the chapter, so the next tap opens
				// its level select.
				Assert.Equal(1, PreviewLabs.PlayerPrefs.GetInt("CHP2"));
				Assert.False(ChapterSelect.ChapterLocks[2]);

				TapSprite(ChapterSelect.ChapterCtnrSprites[2]);
				EngineHost.RunFrames(20);
				Assert.True(LevelSelect.Instance != null);
				Assert.Equal(2, CritterEscape.CurrentChapter);

				CritterEscape.CurrentChapter = 0;
				OpenOldMenu("ChapterSelect");
				TapSprite(ChapterSelect.ChapterCtnrSprites[0]); // the prologue
				RunUntil(() => EngineHost.ActiveSceneName == "Level_0");
			}
			finally
			{
				EngineHost.Logged -= onLog;
				CritterEscape.HasObtainedFreeCrystalsFromFacebook = false;
				CritterEscape.PlayerCrystalsEarned = 0;
				CritterEscape.CurrentChapter = 0;
			}
		}

		[Fact]
		public void LevelSelectPagesOpensOnlyUnlockedLevelsAndGoesBack()
		{
			// Only level 1 is marked completed, and that decides the locks checked below.
			Player.SetLevelProgress(1, (int)LevelProgress.Completed);
			CritterEscape.CurrentZone = 0;
			CritterEscape.CurrentChapter = 1;
			CritterEscape.CurrentLevel = 1;
			OpenOldMenu("LevelSelect");
			Assert.True(LevelSelect.LevelUnlockedSprites.ContainsKey(1)); // level 2: level 1 has a star
			Assert.True(LevelSelect.LevelLockedSprites.ContainsKey(2));

			// The arrows page right and then left, with 60 frames for each page change to finish.
			TapSprite(LevelSelect.ArrowRight);
			EngineHost.RunFrames(60);
			Assert.Equal(1f, LevelSelect.activePage);
			TapSprite(LevelSelect.ArrowLeft);
			EngineHost.RunFrames(60);
			Assert.Equal(0f, LevelSelect.activePage);

			// A tap on a locked level is ignored, so CurrentLevel stays at 1.
			TapSprite(LevelSelect.LevelLockedSprites[2]);
			EngineHost.RunFrames(15);
			Assert.Equal(1, CritterEscape.CurrentLevel);

			TapSprite(LevelSelect.ButtonBack);
			EngineHost.RunFrames(15);
			Assert.True(ChapterSelect.Instance != null);
			Assert.True(LevelSelect.Instance == null);

			OpenOldMenu("LevelSelect");
			// A tap on an unlocked level sets CurrentLevel to 2.
			TapSprite(LevelSelect.LevelUnlockedSprites[1]);
			EngineHost.RunFrames(15);
			Assert.Equal(2, CritterEscape.CurrentLevel);
			CritterEscape.CurrentChapter = 0;
		}

		/// <summary>A level ended: the between-levels scene starts, as CritterEscape.LevelCompleted loads it.</summary>
		static void EndLevel(int levelId)
		{
			CritterEscape.CurrentLevel = levelId;
			EngineHost.LoadScene("InterLevel");
			EngineHost.RunFrames(1);
		}

		[Fact]
		public void BetweenLevelsPicksThePreLevelBonusResultsOrResultsScreenOnce()
		{
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			try
			{
				OpenOldMenu("StartMenu"); // the game object that carries the old menus
				// With both PreLevel and Bonus set, the pre-level screen is shown and both flags
				// are cleared, so each screen shows only once.
				CritterEscape.IsPreLevel = true;
				CritterEscape.IsBonus = true;
				EndLevel(133);
				Assert.Contains(logs, m => m.Contains("[PreLevelMenu]"));
				Assert.False(CritterEscape.IsPreLevel);
				Assert.False(CritterEscape.IsBonus);
				Assert.True(CritterEscape.InterLevelControl != null);

				// With only Bonus set, the bonus results screen takes the title's place.
				CritterEscape.IsBonus = true;
				EndLevel(133);
				Assert.True(PostBonusMenu.Instance != null);
				Assert.True(StartMenu.Instance == null);

				// The list is cleared so PostLevelMenu can only match this third end; with no
				// flags set, the plain results screen shows and the bonus menu is gone.
				logs.Clear();
				EndLevel(133);
				Assert.Contains(logs, m => m.Contains("[PostLevelMenu]"));
				Assert.True(PostBonusMenu.Instance == null);
			}
			finally { EngineHost.Logged -= onLog; }
		}

		[Fact]
		public void BonusResultsRateCountUpAndStartOverGoOnOrReturnToTheLevels()
		{
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			try
			{
				OpenOldMenu("StartMenu");
				// Collecting all 10 of the 10 bonus items brings up the PostLevel_Excellent intro.
				CritterEscape.BonusTacosTotal = 10;
				CritterEscape.BonusTacosCollected = 10;
				CritterEscape.CurrentChapter = 5;
				CritterEscape.IsBonus = true;
				EndLevel(134);
				GameObject intro = GameObject.Find("PostLevel_Excellent(Clone)");
				Assert.NotNull(intro);
				Assert.Same(PostBonusMenu.IntroScript, intro.GetComponent<PostLevel_BaseScript>());
				Assert.Contains("Activity completed [CRITTER_ESCAPE_ACTIVITY_THREE]", logs);
				List<int> shown = new List<int>(); // the count-up's text lengths as they change: "0/10" .. "10/10"
				for (int i = 0; i < 120; i++)
				{
					EngineHost.Frame();
					int length = PostBonusMenu.CrystalText.Characters.Count;
					// A length is recorded only when it differs from the last one recorded, so
					// "0/10" through "9/10" (4 characters) and then "10/10" (5 characters) leave
					// exactly [4, 5].
					if (length > 0 && (shown.Count == 0 || shown[shown.Count - 1] != length)) shown.Add(length);
				}
				Assert.Equal(new List<int> { 4, 5 }, shown);

				// Each button is tried on a fresh end of level 134: ReloadLevel replays it,
				// Continue goes on to Level_135, and MainMenu returns to level select with
				// DefaultMenu set to LevelSelect.
				TapSprite(PostBonusMenu.ReloadLevel);
				EngineHost.RunFrames(100);
				Assert.Equal("Level_134", EngineHost.ActiveSceneName);

				// IsBonus is set again before each end because ending the level clears it.
				CritterEscape.IsBonus = true;
				EndLevel(134);
				EngineHost.RunFrames(100);
				TapSprite(PostBonusMenu.Continue);
				EngineHost.RunFrames(100);
				Assert.Equal("Level_135", EngineHost.ActiveSceneName);

				CritterEscape.IsBonus = true;
				EndLevel(134);
				EngineHost.RunFrames(100);
				TapSprite(PostBonusMenu.MainMenu);
				EngineHost.RunFrames(100);
				Assert.Equal("LevelSelect", CritterEscape.DefaultMenu);
				Assert.True(LevelSelect.Instance != null);
			}
			finally
			{
				EngineHost.Logged -= onLog;
				// The chapter and default menu go back to the values the other tests expect.
				CritterEscape.CurrentChapter = 0;
				CritterEscape.DefaultMenu = "StartMenu";
			}
		}
	}
}
