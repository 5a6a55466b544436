/*
 * Drives menu and modal flows by loading scenes, tapping named buttons through EngineHost and
 * stepping frames, then checks callbacks and the flags on CritterEscape and Player. The first test
 * listens to engine log lines to see the intro movie play. It then completes level 0 and reloads
 * the main menu to check Play's other route. Each modal test runs frames before the tap and after
 * it, then checks that the callback ran and the modal's clone is gone.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayAndModalTests : SdkFixture
	{
		[Fact]
		public void PlayShowsTheIntroThenAsksForThePrologueAndLaterOpensChapterSelect()
		{
			// Log lines are queued from the Logged event, and the handler is removed in finally so
			// later tests don't keep feeding this queue.
			var logs = new ConcurrentQueue<string>();
			Action<LogType, string> onLog = (t, m) => logs.Enqueue(m);
			EngineHost.Logged += onLog;
			try
			{
				// Prologue level 0 sends Play through the intro movie to Level_0, and afterwards
				// the value must be 1.
				CritterEscape.CurrentPrologueLevel = 0;
				EngineHost.LoadScene("UI_Main");
				EngineHost.Frame();
				Assert.True(EngineHost.Tap("Button_Play"));
				RunUntil(() => EngineHost.ActiveSceneName == "Level_0", 60);
				Assert.Contains(logs, m => m.StartsWith("[Movie] played \"intro.mp4\""));
				Assert.Equal(1, CritterEscape.CurrentPrologueLevel);
				Assert.Equal(0, Player.CurrentChapter);
				Assert.Equal(0, Player.CurrentLevel);
				Assert.Null(UnityEngine.Object.FindObjectOfType<MainMenu>());
			}
			finally { EngineHost.Logged -= onLog; }

			// Once the prologue is completed, Play goes to the chapter select.
			Player.SetLevelProgress(0, (int)LevelProgress.Completed);
			// This is a fresh UI_Main load with level 0 completed; one frame after the tap, the
			// scene must already be UI_ChapterSelect.
			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Play"));
			EngineHost.Frame();
			Assert.Equal("UI_ChapterSelect", EngineHost.ActiveSceneName);
		}

		[Fact]
		public void PreviewCardShowsOncePerIdAndPausesGameplayUntilTapped()
		{
			CritterEscape.GameplayActive = true;
			int dismissed = 0;
			var data = new PreviewMetadata { Id = 7, Name = 1, Description = 2, Type = (int)PreviewMenu.PreviewTypes.Enemy, Graphic = "enemy" };
			PreviewMenu.Show(data, () => dismissed++);
			EngineHost.Frame();
			Assert.NotNull(GameObject.Find("PreviewMenu(Clone)"));
			// Showing the card turns GameplayActive off, and the dismissing tap must turn it back
			// on.
			Assert.False(CritterEscape.GameplayActive);

			// 80 frames pass before the tap and 20 after it; the callback must have run exactly
			// once and the clone must be destroyed.
			EngineHost.RunFrames(80);
			Assert.True(EngineHost.Tap("Preview_BG"));
			EngineHost.RunFrames(20);
			Assert.Equal(1, dismissed);
			Assert.True(CritterEscape.GameplayActive);
			Assert.Null(GameObject.Find("PreviewMenu(Clone)"));

			// Seen: the same id only calls back.
			PreviewMenu.Show(data, () => dismissed++);
			EngineHost.Frame();
			Assert.Equal(2, dismissed);
			Assert.Null(GameObject.Find("PreviewMenu(Clone)"));
		}

		[Fact]
		public void OnlineOnlyNoticeClosesAndTheControlChoiceIsSaved()
		{
			bool closed = false;
			Modal_OnlineOnly.Show(() => closed = true);
			EngineHost.RunFrames(40);
			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(30);
			Assert.True(closed);
			Assert.Null(GameObject.Find("Modal_OnlineOnly(Clone)"));

			// The control choice is saved through the SDK, so it is initialized before this modal,
			// and the saved data is read back from the local "data" container.
			InitSdk();
			closed = false;
			Modal_Prologue_ControlSelect.Show(() => closed = true);
			EngineHost.RunFrames(40);
			Assert.True(GameObject.Find("Path_Selected").GetComponent<UnityEngine.UI.Image>().enabled);
			Assert.True(EngineHost.Tap("Button_DPad"));
			EngineHost.RunFrames(30);
			Assert.True(closed);
			Assert.Null(GameObject.Find("Modal_Prologue_ControlSelect(Clone)"));
			PlayerData saved = Wait<PlayerData>(h => Norvelia.Data.Utils.LoadLocal<PlayerData>("data", (c, d) => h(d)));
			Assert.Equal((int)CritterEscape.ControlSchemes.Joystick, saved.ControlScheme);
		}

		[Fact]
		public void UpdateNoticeClosesWhileTheGameIsPaused()
		{
			bool closed = false;
			// A timeScale of 0 freezes scaled time, yet the notice must still open and close
			// within these frame counts.
			Time.timeScale = 0f;
			Modal_NeedsUpdate.Show(() => closed = true);
			EngineHost.RunFrames(40);
			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(30);
			Assert.True(closed);
			Assert.Null(GameObject.Find("Modal_NeedsUpdate(Clone)"));
		}
	}
}
