using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OldStartTests : Fixture
	{
		[Fact]
		public void InitGameWaitsTwoFramesThenTheMainMenuSceneShowsTheTitleScreen()
		{
			CritterEscape.DefaultMenu = "StartMenu"; // as at launch (other tests move it)
			EngineHost.LoadScene("InitGame");
			EngineHost.RunFrames(2);
			Assert.Equal("InitGame", EngineHost.ActiveSceneName);
			EngineHost.RunFrames(2);
			Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
			Assert.NotNull(Object.FindObjectOfType<StartMenu>());
		}
	}
}
