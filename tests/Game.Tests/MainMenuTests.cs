/*
 * Checks that the gear on UI_Main fans three buttons out to 270 units over 30 frames at full
 * scale, that a tap on the background pulls them back in and shrinks them to half, and that the
 * cleared exclamation badge stays hidden after EngineHost.Reset and a fresh load.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MainMenuTests : Fixture
	{
		static Transform Find(string name) { return GameObject.Find(name).transform; }

		[Fact]
		public void GearFansTheButtonsOutAndBackAndClearsTheBadgeForGood()
		{
			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.True(GameObject.Find("Image_Exclamation").activeSelf);

			Assert.True(EngineHost.Tap("Button_Gear"));
			EngineHost.RunFrames(30);
			// The last argument is the number of decimal places xUnit compares to.
			Assert.Equal(-270f, Find("Button_Info").localPosition.x, 1);
			Assert.Equal(270f, Find("Button_Media").localPosition.x, 1);
			Assert.Equal(-270f, Find("Button_Settings").localPosition.y, 1);
			Assert.Equal(1f, Find("Button_Info").localScale.x, 2);
			Assert.Null(GameObject.Find("Image_Exclamation"));

			Assert.True(EngineHost.Tap("Background"));
			EngineHost.RunFrames(30);
			Assert.Equal(0f, Find("Button_Info").localPosition.x, 1);
			Assert.Equal(0.5f, Find("Button_Media").localScale.x, 2);

			// The next start keeps the badge hidden.
			EngineHost.Reset();
			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.Null(GameObject.Find("Image_Exclamation"));
		}
	}
}
