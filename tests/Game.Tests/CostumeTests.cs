/*
 * Walks the costume menu from UI_Main: it checks that the active tiles match the costume table,
 * taps one costume to check its name, description, icons, animation and material, equips it and
 * reads the saved player data back. The SDK is brought up first if it isn't already, and the
 * finally block shuts it down only when this test started it, so the SDK is left as it was found.
 * Badge finds a tile's "Equipped" object among all its descendants, active or not.
 */
using System.Linq;
using Norvelia.Core.Client.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class CostumeTests : Fixture
	{
		static GameObject Badge(GameObject tile) { return tile.GetComponentsInChildren<Transform>(true).First(t => t.name == "Equipped").gameObject; }

		[Fact]
		public void TilesShowEveryCostumeATapShowsItsInfoAndDressesTheCritterEquipIsSavedAndBackReturns()
		{
			// The SDK up as the loading screen leaves it (shut down again after, so the start test
			// still sees a first start).
			bool sdkWasUp = Norvelia.Manager.Initialized, sdkReady = sdkWasUp;
			if (!sdkWasUp) Norvelia.Manager.Init(() => sdkReady = true);
			RunUntil(() => sdkReady);
			try { Walk(); }
			finally
			{
				bool down = sdkWasUp;
				if (!sdkWasUp) Norvelia.Manager.Shutdown(() => down = true);
				RunUntil(() => down);
			}
		}

		static void Walk()
		{
			EngineHost.LoadScene("UI_Main");
			EngineHost.RunFrames(60);
			Assert.True(EngineHost.Tap("Button_Costumes"));
			EngineHost.Frame();
			CostumeMenu menu = Object.FindObjectOfType<CostumeMenu>();

			// The tiles are those children of the template's parent that are active themselves,
			// walked through Transform's IEnumerable.
			GameObject[] tiles = menu.Template_Costume.transform.parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
			// Both sides are sorted, so only the set of ids has to match, not the tile order.
			Assert.Equal(CritterEscape.Costumes.Keys.OrderBy(k => k), tiles.Select(t => t.GetId()).OrderBy(k => k));
			GameObject worn = tiles.Single(t => t.GetId() == 0), hazmat = tiles.Single(t => t.GetId() == 5);
			Assert.True(Badge(worn).activeSelf);
			Assert.True(menu.Panel_Unlocked_Equipped.activeSelf);

			EngineHost.RunFrames(100);
			Assert.True(EngineHost.Tap(hazmat.name, System.Array.IndexOf(tiles, hazmat) + 1));
			Assert.Equal(315, menu.Text_Name.StringId);
			Assert.Equal(184, menu.Text_BonusDescription.StringId);
			Assert.True(menu.Icon_Power.activeSelf);
			Assert.False(menu.Icon_Music.activeSelf);
			Assert.True(menu.Critter.Critter.GetComponent<Animation>().IsPlaying("spin_left"));
			EngineHost.RunFrames(40);
			Assert.Equal("tally_5_critter", menu.Critter.CritterRenderer.sharedMaterial.name);

			Assert.True(EngineHost.Tap("Button_Equip"));
			Assert.Equal(5, Player.ActiveCostume);
			Assert.True(Badge(hazmat).activeSelf);
			Assert.False(Badge(worn).activeSelf);
			Assert.True(menu.Panel_Unlocked_Equipped.activeSelf);
			PlayerData saved = null;
			// LoadLocal hands the data to a callback, so RunUntil waits until that callback has
			// fired.
			Norvelia.Data.Utils.LoadLocal<PlayerData>("data", (container, data) => saved = data);
			RunUntil(() => saved != null);
			Assert.Equal(5, saved.ActiveCostume);

			Assert.True(EngineHost.Tap("Button_Back"));
			Assert.True(menu.Critter.Critter.GetComponent<Animation>().IsPlaying("wave"));
			RunUntil(() => EngineHost.ActiveSceneName == "UI_Main");
		}
	}
}
