using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : Fixture
	{
		[Fact]
		public void LoadingScreenStartsTheSdkTurnsAnOldSaveIntoUnlocksAndOpensTheMainMenu()
		{
			File.WriteAllText(Path.Combine(DataPath, "old.txt"), "old save");
			EngineHost.LoadScene(Host.Scenes.First);
			RunUntil(() => EngineHost.ActiveSceneName == "UI_Main");

			Assert.True(ServerManager.Initialized);
			Assert.True(CritterEscape.Initialized);
			Assert.False(File.Exists(Path.Combine(DataPath, "old.txt")));
			Assert.All(CritterEscape.Levels.Values, l => Assert.True(Player.LevelCompleted(l.LevelId)));
			Assert.All(CritterEscape.Costumes.Values, c => Assert.Equal(c.UnlockRequirement, Player.CostumeUnlockProgress(c.Id)));
			Assert.NotNull(Object.FindObjectOfType<MainMenu>());
		}
	}
}
