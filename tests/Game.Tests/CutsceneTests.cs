/*
 * Plays two cutscenes through CritterEscape.LoadCutScene and checks the movie log line, the saved
 * flags and the menu the game returns to. Every logged message is collected through
 * EngineHost.Logged, and the handler is removed in finally so no later test keeps adding to this
 * list. The first run is the story intro on a first play; the second is a media-menu outro whose
 * file name includes the current language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CutsceneTests : Fixture
	{
		[Fact]
		public void StoryIntroSetsItsFlagAndGoesToChapterSelectWhileAMediaMovieGoesBackToTheMediaMenu()
		{
			List<string> logs = new List<string>();
			Action<LogType, string> onLog = (type, message) => logs.Add(message);
			EngineHost.Logged += onLog;
			try
			{
				HelpScreen.IsFirstPlay = true;
				CritterEscape.IsMediaCutscene = false;
				CritterEscape.LoadCutScene("CritterEscape_Intro.mp4");
				EngineHost.RunFrames(10);
				Assert.Contains("[Movie] played \"CritterEscape_Intro.mp4\" (Hidden, AspectFill)", logs);
				Assert.Equal(1, PreviewLabs.PlayerPrefs.GetInt("MC1"));
				Assert.False(HelpScreen.IsFirstPlay);
				Assert.Equal("ChapterSelect", CritterEscape.DefaultMenu);
				Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
				Launch(Server); // the intro has played for good
				Assert.False(HelpScreen.IsFirstPlay);

				// The list is cleared so that the Contains check below can only match the outro's
				// line.
				logs.Clear();
				CritterEscape.IsMediaCutscene = true;
				string outro = "CritterEscape_Outro_" + CritterEscape.CurrentLanguage + ".mp4";
				CritterEscape.LoadCutScene(outro);
				EngineHost.RunFrames(10);
				Assert.Contains("[Movie] played \"" + outro + "\" (CancelOnInput, AspectFill)", logs);
				Assert.False(CritterEscape.IsMediaCutscene);
				Assert.Equal("MediaMenu", CritterEscape.DefaultMenu);
				Assert.Equal(0, PreviewLabs.PlayerPrefs.GetInt("MC12"));
			}
			finally { EngineHost.Logged -= onLog; }
		}
	}
}
