/*
 * Taps through the settings modal opened from the main menu and checks each choice on Player, on
 * screen and in saved data. One test changes the control scheme, turns off music and sound, picks
 * another language and opens the about scene, then relaunches to check that the language is still
 * in use. The other test picks the language already in use and checks that the list closes and the
 * modal can still be closed.
 */
using Norvelia.Core.Shared.Models.Client;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : SdkFixture
	{
		/// <summary>
		/// True when the named marker image is enabled, which is how each button shows its current
		/// state.
		/// </summary>
		static bool Shown(string name) { return GameObject.Find(name).GetComponent<Image>().enabled; }

		[Fact]
		public void SettingsSavesTheControlSchemeTogglesSoundAndMusicAndLoadsTheChosenLanguage()
		{
			StartFromLoading();
			Assert.Equal(Languages.ENGLISH, Norvelia.Localization.CurrentLanguage);
			Assert.True(EngineHost.Tap("Button_Settings"));
			// Waits until the modal exists and has filled in the current language, then runs 40
			// more frames before the first tap.
			RunUntil(() => Modal_Settings.instance != null && Modal_Settings.instance.Text_CurrentLanguage.text != "");
			EngineHost.RunFrames(40);

			Assert.True(EngineHost.Tap("Button_DPad"));
			Assert.Equal(CritterEscape.ControlSchemes.Joystick, Player.ControlScheme);
			Assert.True(Shown("DPad_Selected") && !Shown("Path_Selected"));
			// Reads the "data" record back from local storage, so the scheme must reach disk and
			// not just Player.
			PlayerData saved = Wait<PlayerData>(h => Norvelia.Data.Utils.LoadLocal<PlayerData>("data", (c, d) => h(d)));
			Assert.Equal((int)CritterEscape.ControlSchemes.Joystick, saved.ControlScheme);

			Assert.True(EngineHost.Tap("Button_Music"));
			Assert.True(EngineHost.Tap("Button_Sound"));
			Assert.False(Player.MusicEnabled);
			Assert.True(Player.Muted);
			Assert.True(Shown("Music_Disabled") && Shown("Sound_Disabled"));

			Assert.True(EngineHost.Tap("Button_Language"));
			Assert.True(EngineHost.Tap("Español"));
			RunUntil(() => Norvelia.Localization.CurrentLanguage == Languages.SPANISH && !GameObject.Find("Panel_Modal"));
			Assert.Equal("Español", GameObject.Find("Text_CurrentLanguage").GetComponent<Text>().text);
			// The choice is stored as an int under "lang"; 0 is returned when no value is stored.
			Assert.Equal((int)Languages.SPANISH, PlayerPrefs.GetInt("lang", 0));

			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(30);
			Assert.True(Modal_Settings.instance == null);
			Assert.True(EngineHost.Tap("Button_Info"));
			EngineHost.Frame();
			Assert.Equal("UI_About", EngineHost.ActiveSceneName);

			// Relaunching against the same server and starting again must bring back Spanish from
			// the saved choice.
			Launch(Server);
			StartFromLoading();
			Assert.Equal(Languages.SPANISH, Norvelia.Localization.CurrentLanguage);
		}

		[Fact]
		public void PickingTheLanguageInUseClosesTheListAndLeavesNothingWaiting()
		{
			StartFromLoading();
			Assert.True(EngineHost.Tap("Button_Settings"));
			RunUntil(() => Modal_Settings.instance != null && Modal_Settings.instance.Text_CurrentLanguage.text != "");
			EngineHost.RunFrames(40);

			Assert.True(EngineHost.Tap("Button_Language"));
			Assert.True(EngineHost.Tap("English"));
			// After 60 frames the language list must be closed even though the language did not
			// change.
			EngineHost.RunFrames(60);
			Assert.Null(GameObject.Find("Panel_Modal"));
			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(30);
			Assert.True(Modal_Settings.instance == null);
		}
	}
}
