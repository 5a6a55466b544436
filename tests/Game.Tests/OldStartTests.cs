/*
 * Saves level 3 as completed, then relaunches against the server and loads the InitGame scene. It
 * checks that InitGame stays active for two frames, that MainMenu takes over by the fourth frame,
 * and that the start menu then sees the saved progress.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OldStartTests : Fixture
	{
		[Fact]
		public void InitGameWaitsTwoFramesThenTheMainMenuSceneShowsTheTitleScreenWithTheSavedPlayer()
		{
			StartFromLoading();
			Player.SetLevelProgress(3, (int)LevelProgress.Completed);
			Player.Save();
			EngineHost.RunFrames(5);

			Launch(Server);
			CritterEscape.DefaultMenu = "StartMenu"; // as at launch (other tests move it)
			EngineHost.LoadScene("InitGame");
			EngineHost.RunFrames(2);
			Assert.Equal("InitGame", EngineHost.ActiveSceneName);
			EngineHost.RunFrames(2);
			Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
			RunUntil(() => StartMenu.Instance != null);
			Assert.True(Player.LevelCompleted(3));
		}
	}
}
