/*
 * Runs the game from its first scene against a server. One test checks the update notice, the
 * conversion of an old save file into unlocked levels, costumes and items, and the arrival at the
 * main menu. The other launches twice against one fresh server and checks that the second run
 * reuses the account made on the first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : Fixture
	{
		[Fact]
		public void LoadingScreenStartsTheSdkShowsTheUpdateNoticeTurnsAnOldSaveIntoUnlocksAndOpensTheMainMenu()
		{
			File.WriteAllText(Path.Combine(DataPath, "old.txt"), "old save");
			// Raises the minimum version so loading stops on the needs-update modal; the finally
			// restores "0" so later tests are not blocked.
			Server.MinimumVersion = "99";
			try
			{
				EngineHost.LoadScene(Host.Scenes.First);
				RunUntil(() => Object.FindObjectOfType<Modal_NeedsUpdate>() != null);
				EngineHost.RunFrames(40);
				Assert.Equal(Host.Scenes.First, EngineHost.ActiveSceneName);
				Assert.True(EngineHost.Tap("Button_Close"));
			}
			finally { Server.MinimumVersion = "0"; }
			// Closing the notice lets loading go on to the main menu.
			RunUntil(() => EngineHost.ActiveSceneName == "UI_Main");

			Assert.True(CritterEscape.Initialized);
			// Once converted the old file is deleted, and every level, costume and item 1 to 3
			// counts as earned.
			Assert.False(File.Exists(Path.Combine(DataPath, "old.txt")));
			Assert.All(CritterEscape.Levels.Values, l => Assert.True(Player.LevelCompleted(l.LevelId)));
			Assert.All(CritterEscape.Costumes.Values, c => Assert.Equal(c.UnlockRequirement, Player.CostumeUnlockProgress(c.Id)));
			Assert.True(new[] { 1, 2, 3 }.All(Player.Data.Items.Contains));
			Assert.NotNull(Object.FindObjectOfType<MainMenu>());
		}

		[Fact]
		public void TheGameSignsInWithTheDeviceAccountCreatedOnTheFirstRunAndLoadsTheDeviceLanguage()
		{
			var server = global::Server.StandInServer.Start(0, 0);
			try
			{
				Launch(server);
				StartFromLoading();
				Norvelia.Core.Shared.Models.Client.SessionModel first = Norvelia.Manager.GetSession();
				Assert.True(first.IsNewAccount);
				Assert.Equal(Norvelia.Core.Shared.Models.Client.Languages.ENGLISH, Norvelia.Localization.CurrentLanguage);

				// A second launch against the same server must sign in to the account from the
				// first run, with the same Id and not flagged as new.
				Launch(server);
				StartFromLoading();
				Assert.False(Norvelia.Manager.GetSession().IsNewAccount);
				Assert.Equal(first.Id, Norvelia.Manager.GetSession().Id);
			}
			finally { server.Stop(); }
		}
	}
}
