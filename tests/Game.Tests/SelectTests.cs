/*
 * Drives the chapter select and level select menus through a hosted engine and checks what they
 * show and where taps lead. Each test seeds progress on Player, loads a scene, steps frames, then
 * taps named objects or swipes. The checks cover star totals, scene changes, the chosen chapter or
 * level, and the page offset kept between visits. Engine log lines are collected so a test can
 * assert that a given message was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Implements IDisposable again on top of the fixture so this class can hook and unhook the
	/// engine log around each test.
	/// </summary>
	public class SelectTests : SdkFixture, IDisposable
	{
		/// <summary>
		/// Every engine log message seen since construction; both accessors lock it so adds and
		/// reads never interleave.
		/// </summary>
		readonly List<string> logs = new List<string>();

		public SelectTests()
		{
			EngineHost.Logged += OnLog;
		}

		/// <summary>
		/// Unsubscribes before the base teardown, so no handler from this test is left to collect
		/// logs during a later one.
		/// </summary>
		public override void Dispose()
		{
			EngineHost.Logged -= OnLog;
			base.Dispose();
		}

		void OnLog(LogType type, string message) { lock (logs) logs.Add(message); }

		/// <summary>
		/// Substring match, so a test can look for one phrase inside a longer log line.
		/// </summary>
		bool Logged(string part) { lock (logs) return logs.Any(m => m.Contains(part)); }

		/// <summary>
		/// Find throws here if the named object is missing or inactive, failing the test at that
		/// point.
		/// </summary>
		static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

		/// <summary>
		/// The pager's x offset: 0 on the first page and -1280 after one swipe, so each page is
		/// 1280 units wide.
		/// </summary>
		static float PageOffset() { return GameObject.Find("Content").transform.localPosition.x; }

		/// <summary>A mouse swipe to the left across half the screen: the next page.</summary>
		static void SwipeToNextPage()
		{
			// Pressing at 960 and releasing at 320 is a 640-unit drag. With a frame after the
			// press and another after the release, the pager sees both ends of the drag.
			EngineHost.SetMousePosition(new Vector3(960, 360, 0));
			EngineHost.KeyDown(KeyCode.Mouse0);
			EngineHost.Frame();
			EngineHost.SetMousePosition(new Vector3(320, 360, 0));
			EngineHost.KeyUp(KeyCode.Mouse0);
			EngineHost.Frame();
		}

		static LevelSelectMenuLevel Level(string label)
		{
			// Single throws unless exactly one level cell has this label, so duplicated or missing
			// cells fail the lookup.
			return UnityEngine.Object.FindObjectsOfType<LevelSelectMenuLevel>().Single(l => l.LevelText.text == label);
		}

		[Fact]
		public void ChapterSelectShowsStarsOpensChaptersLoadsPrologueAndGrassyHillAndKeepsItsPage()
		{
			Player.SetLevelProgress(0, 1); // prologue done: Play now opens chapter select
			// Level 2 at 7 gives 3 stars, so the totals shown below are 3 for the whole game and 3
			// for chapter 1.
			Player.SetLevelProgress(2, 7); // all three stars of chapter 1's second level
			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Play"));
			EngineHost.RunFrames(2);
			Assert.Equal("UI_ChapterSelect", EngineHost.ActiveSceneName);
			Assert.Equal("3 / 411", Shown("Text_TotalStars"));
			Assert.Equal("3 / 99", Shown("Chapter1_Stars"));
			Assert.Equal("0 / 15", Shown("Bonus_Stars"));

			Assert.True(EngineHost.Tap("Button_Facebook"));
			Assert.Equal(new[] { "http://www.game-site.example/facebook.php" }, EngineHost.OpenedUrls);
			Assert.True(EngineHost.Tap("Button_Chapter3"));
			EngineHost.Frame();
			Assert.Equal("UI_LevelSelect", EngineHost.ActiveSceneName);
			Assert.Equal(3, Player.CurrentChapter);
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_ChapterSelect", EngineHost.ActiveSceneName);

			// The page shown when leaving is the one the next visit opens on.
			EngineHost.Frame();
			Assert.Equal(0f, PageOffset());
			SwipeToNextPage();
			Assert.Equal(-1280f, PageOffset());
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_Main", EngineHost.ActiveSceneName);
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Play"));
			EngineHost.RunFrames(2);
			Assert.Equal(-1280f, PageOffset());

			// Tapping the prologue sets the current level to 0 and the prologue counter to 1
			// before the scene change, so both are checked before the next frame.
			Assert.True(EngineHost.Tap("Button_Prologue"));
			Assert.Equal(0, Player.CurrentLevel);
			Assert.Equal(1, CritterEscape.CurrentPrologueLevel);
			EngineHost.Frame();
			Assert.Equal("Level_0", EngineHost.ActiveSceneName);

			EngineHost.LoadScene("UI_ChapterSelect");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_GrassyHill"));
			Assert.Equal(148, Player.CurrentLevel);
			EngineHost.Frame();
			Assert.Equal("Level_148", EngineHost.ActiveSceneName);
		}

		[Fact]
		public void ChapterPurchaseLogsAnUnpaidAnswerAndUnlocksAndSavesAPaidOne()
		{
			// Purchases go through the store, so this test starts the SDK first.
			InitSdk();
			EngineHost.LoadScene("UI_ChapterSelect");
			EngineHost.Frame();
			ChapterSelectMenuChapter card = GameObject.Find("Page_Chapter2").GetComponent<ChapterSelectMenuChapter>();
			IAPButton store = card.PurchaseButton.GetComponent<IAPButton>();
			int first = Player.FirstLevelOfChapter(2);

			// With StorePaysPurchases off the store declines, so the failure reason is logged and
			// the chapter's first level must not be added.
			store.PurchaseProduct();
			Assert.True(Logged("Purchase failed for product [chapter2] with reason [PaymentDeclined]"));
			Assert.DoesNotContain(Player.Levels, l => l.Id == first);

			// The finally resets the flag even if the purchase throws, so later purchases in the
			// run are declined again.
			EngineHost.StorePaysPurchases = true;
			try { store.PurchaseProduct(); }
			finally { EngineHost.StorePaysPurchases = false; }
			Assert.False(ChapterSelectMenu.instance.isReady); // taps wait for the unlock animation
			// After the animation the buy button is scaled to zero, the left chain to zero width,
			// and the locked panel is swapped for the unlocked one.
			RunUntil(() => ChapterSelectMenu.instance.isReady);
			Assert.Equal(Vector3.zero, card.PurchaseButton.transform.localScale);
			Assert.Equal(0f, card.Chain_Left.transform.localScale.x, 2);
			Assert.False(card.LockedPanel.activeSelf);
			Assert.True(card.UnlockedPanel.activeSelf);
			Assert.Equal(Vector3.one, card.UnlockedPanel.transform.localScale);

			// Reads the "levels" record back from local storage, so the unlock must reach disk and
			// not just the in-memory list.
			LevelDataContainer saved = Wait<LevelDataContainer>(h => Norvelia.Data.Utils.LoadLocal<LevelDataContainer>("levels", (c, d) => h(d)));
			Assert.NotNull(saved);
			Assert.Contains(saved.Levels, l => l.Id == first);
		}

		[Fact]
		public void LevelSelectShowsTheChaptersLevelsWithStarsLoadsATappedLevelAndKeepsItsPage()
		{
			Player.CurrentChapter = 1;
			// Level 2 at 7 gives three stars and level 3 at 1 gives one, so the chapter total
			// reads 4 / 99.
			Player.SetLevelProgress(2, 7);
			Player.SetLevelProgress(3, 1);
			EngineHost.LoadScene("UI_LevelSelect");
			EngineHost.Frame();
			Assert.Equal("4 / 99", Shown("Text_Stars"));
			Assert.False(GameObject.Find("UI_LevelSelect").GetComponent<LevelSelectMenu>().BonusText.activeSelf);
			Transform pages = GameObject.Find("Content").transform;
			// Takes one from each active page's child count, giving 12, 12 and 9 level cells;
			// together with the next check this is 33 levels, labelled 1 to 33 in order.
			Assert.Equal(new[] { 12, 12, 9 }, pages.Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => p.childCount - 1));
			Assert.Equal(Enumerable.Range(1, 33).Select(i => i.ToString()),
				pages.Cast<Transform>().Where(p => p.gameObject.activeSelf)
					.SelectMany(p => p.Cast<Transform>().Where(l => l.gameObject.activeSelf))
					.Select(l => l.GetComponent<LevelSelectMenuLevel>().LevelText.text));
			Assert.Equal(new[] { true, true, true }, new[] { Level("2").Star1.enabled, Level("2").Star2.enabled, Level("2").Star3.enabled });
			Assert.Equal(new[] { true, false, false }, new[] { Level("3").Star1.enabled, Level("3").Star2.enabled, Level("3").Star3.enabled });
			Assert.False(Level("3").Locked.enabled);

			// With 12 cells a page, level 14 is on the second page, which the swipe brings into
			// view.
			SwipeToNextPage();
			Assert.True(EngineHost.Tap("14"));
			Assert.Equal(14, Player.CurrentLevel);
			EngineHost.Frame();
			Assert.Equal("Level_14", EngineHost.ActiveSceneName);

			// Reloading the scene must open on the page left by the swipe, at offset -1280.
			EngineHost.LoadScene("UI_LevelSelect");
			EngineHost.Frame();
			Assert.Equal(-1280f, PageOffset());
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_ChapterSelect", EngineHost.ActiveSceneName);
		}

		[Fact]
		public void BonusLevelsShowOneStarAndTheBonusNoteUntilEveryBonusStarIsIn()
		{
			// Chapter 5 is the bonus chapter, whose total is 15 stars.
			Player.CurrentChapter = 5;
			int first = Player.FirstLevelOfChapter(5);
			Player.SetLevelProgress(first, 1);
			EngineHost.LoadScene("UI_LevelSelect");
			EngineHost.Frame();
			Assert.Equal("1 / 15", Shown("Text_Stars"));
			Assert.NotNull(GameObject.Find("BonusText"));
			// Bonus cells hide the containers of the first and third stars, so the middle star is
			// the only one shown and only a played level lights it.
			Assert.False(Level("1").Star1.transform.parent.gameObject.activeSelf);
			Assert.False(Level("1").Star3.transform.parent.gameObject.activeSelf);
			Assert.True(Level("1").Star2.enabled);
			Assert.False(Level("2").Star2.enabled);

			// Gives every chapter 5 level progress 1, for 15 / 15; at that total the bonus note is
			// no longer found.
			foreach (LevelMetadata level in CritterEscape.Levels.Values.Where(l => l.ChapterId == 5))
				Player.SetLevelProgress(level.LevelId, 1);
			EngineHost.LoadScene("UI_LevelSelect");
			EngineHost.Frame();
			Assert.Equal("15 / 15", Shown("Text_Stars"));
			Assert.Null(GameObject.Find("BonusText"));
		}
	}
}
