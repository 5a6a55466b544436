/*
 * Covers the UI_Media gallery: which tiles are locked for a given set of completed levels, and
 * that a video or a comic plays and the gallery takes taps again once it ends. Completed hands the
 * player a level list holding the given ids, all marked Completed, and each test calls it before
 * loading the scene whose locks it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MediaTests : Fixture
	{

		static MediaMenuItem Item(string name) { return GameObject.Find(name).GetComponent<MediaMenuItem>(); }

		static void Completed(IEnumerable<int> ids)
		{
			Player.SetLevels(new LevelDataContainer { Levels = ids.Select(id => new LevelData { Id = id, Progress = (int)LevelProgress.Completed }).ToList() });
		}

		[Fact]
		public void GalleryLocksByRequirementPlaysAVideoAndAComicAndTakesTapsAgainAfterEach()
		{
			// With levels 0 and 1 done, Comic1's tile is open while Comic2's stays locked.
			Completed(new[] { 0, 1 });
			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Media"));
			EngineHost.RunFrames(2);
			Assert.Equal("UI_Media", EngineHost.ActiveSceneName);
			Assert.False(Item("Media_Comic1").LockedPanel.activeSelf);
			Assert.True(Item("Media_Comic2").LockedPanel.activeSelf);

			// A locked tile only nudges its requirement; the gallery takes taps again afterwards.
			Assert.True(EngineHost.Tap("Media_Comic2"));
			Assert.False(EngineHost.Tap("Media_Intro"));
			EngineHost.RunFrames(30);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ComicMenu>());

			List<string> movies = new List<string>();
			// Only lines starting with "[Movie]" are kept, so the check below must see exactly one
			// playback.
			Action<LogType, string> onLog = (type, message) => { if (message.StartsWith("[Movie]")) movies.Add(message); };
			EngineHost.Logged += onLog;
			try
			{
				Assert.True(EngineHost.Tap("Media_Intro"));
				EngineHost.RunFrames(5);
			}
			finally { EngineHost.Logged -= onLog; }
			Assert.Equal(new[] { "[Movie] played \"intro.mp4\" (Hidden, AspectFill)" }, movies);
			Assert.Equal("ce_motion_comics_theme", CritterEscape.ActiveTheme.clip.name);
			Assert.True(CritterEscape.ActiveTheme.isPlaying);

			Assert.True(EngineHost.Tap("Media_Comic1"));
			EngineHost.Frame();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ComicMenu>());
			// While the comic is showing, the other gallery tiles don't take taps.
			Assert.False(EngineHost.Tap("Media_Intro"));
			EngineHost.RunFrames(270);
			Assert.True(EngineHost.Tap("Background"));
			EngineHost.RunFrames(45);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ComicMenu>());
			// Closing the comic stores cm1 as 1, and the second tap shows that the same comic
			// still opens afterwards.
			Assert.Equal(1, PlayerPrefs.GetInt("cm1"));
			Assert.True(EngineHost.Tap("Media_Comic1"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ComicMenu>());
			EngineHost.RunFrames(270);
			Assert.True(EngineHost.Tap("Background"));
			EngineHost.RunFrames(45);
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_Main", EngineHost.ActiveSceneName);
		}

		[Fact]
		public void TheLevel120ItemAlsoNeedsEveryBonusLevel()
		{
			List<int> bonus = CritterEscape.Levels.Values.Where(l => l.ChapterId == 5).Select(l => l.LevelId).ToList();
			// Skip(1) leaves out the first bonus level, so even with level 120 done the outro tile
			// stays locked; adding that level back unlocks it.
			Completed(bonus.Skip(1).Append(120));
			EngineHost.LoadScene("UI_Media");
			EngineHost.Frame();
			Assert.True(Item("Media_Outro").LockedPanel.activeSelf);

			Completed(bonus.Append(120));
			EngineHost.LoadScene("UI_Media");
			EngineHost.Frame();
			Assert.False(Item("Media_Outro").LockedPanel.activeSelf);
		}
	}
}
