// Host example: builds UI_ChapterSelect and UI_LevelSelect as the scene and prefab files would hold them.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Registers the chapter-select and level-select scenes and builds each as an object tree wired
	/// to its menu. UIChapterSelect fills a HorizontalScrollSnap's Content with a prologue page,
	/// chapter cards made by Chapter, a bonus card and the Grassy Hill page. UILevelSelect builds a
	/// single page template holding a single level template, which LevelSelectMenu keeps as
	/// PanelTemplate and LevelTemplate. LevelButton forwards a level tap along with the level
	/// object itself.
	/// </summary>
	public static class SelectScenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("UI_ChapterSelect", UIChapterSelect);
			EngineHost.RegisterScene("UI_LevelSelect", UILevelSelect);
		}

		static void UIChapterSelect()
		{
			GameObject root = new GameObject("UI_ChapterSelect");
			ChapterSelectMenu menu = root.AddComponent<ChapterSelectMenu>();
			Scenes.Button(root, "Button_Back", menu.OnButtonTapped_Back);
			Scenes.Button(root, "Button_Facebook", menu.OnButtonTapped_Facebook);
			menu.TotalStarsCollected = Scenes.Child<Text>(root, "Text_TotalStars");
			menu.controller = Scenes.Child<HorizontalScrollSnap>(root, "ScrollSnap");
			// Pages go under the scroll snap's Content child, in the order they are created here.
			GameObject pages = Scenes.Child<Transform>(menu.controller.gameObject, "Content").gameObject;

			GameObject prologue = Scenes.Child<Image>(pages, "Page_Prologue").gameObject;
			Scenes.Button(prologue, "Button_Prologue", menu.OnButtonTapped_Prologue);
			Chapter(pages, 1, menu.OnButtonTapped_Chapter1);
			Chapter(pages, 2, menu.OnButtonTapped_Chapter2);
			Chapter(pages, 3, menu.OnButtonTapped_Chapter3);
			// Id 5 is the bonus card, which Chapter names Bonus instead of Chapter5; no Chapter4
			// card is built.
			Chapter(pages, 5, menu.OnButtonTapped_Bonus);

			GameObject hill = Scenes.Child<Image>(pages, "Page_GrassyHill").gameObject;
			Scenes.Button(hill, "Button_GrassyHill", menu.OnButtonTapped_GrassyHill);
			menu.GrassyHill_Butterflies = Scenes.Child<Text>(hill, "GrassyHill_Butterflies");
			menu.GrassyHill_Locked = Scenes.Child<Image>(hill, "GrassyHill_Locked").gameObject;
			// The three owned marks sit inside the locked overlay, so they are shown only as part
			// of it.
			menu.GrassyHill_Item1_Owned = Scenes.Child<Image>(menu.GrassyHill_Locked, "GrassyHill_Item1_Owned").gameObject;
			menu.GrassyHill_Item2_Owned = Scenes.Child<Image>(menu.GrassyHill_Locked, "GrassyHill_Item2_Owned").gameObject;
			menu.GrassyHill_Item3_Owned = Scenes.Child<Image>(menu.GrassyHill_Locked, "GrassyHill_Item3_Owned").gameObject;
		}

		/// <summary>A chapter card: its open button and stars when unlocked; chains, lock and the store's purchase button when locked.</summary>
		static void Chapter(GameObject pages, int id, UnityEngine.Events.UnityAction open)
		{
			// Id 5 produces names such as Page_Bonus and Bonus_Locked; any other id produces
			// Page_Chapter2, Chapter2_Locked and so on.
			string name = id == 5 ? "Bonus" : "Chapter" + id;
			GameObject page = Scenes.Child<Image>(pages, "Page_" + name).gameObject;
			ChapterSelectMenuChapter card = page.AddComponent<ChapterSelectMenuChapter>();
			card.ChapterId = id;
			card.UnlockedPanel = Scenes.Child<Image>(page, name + "_Unlocked").gameObject;
			Scenes.Button(card.UnlockedPanel, "Button_" + name, open);
			card.Text_Stars = Scenes.Child<Text>(card.UnlockedPanel, name + "_Stars");
			card.LockedPanel = Scenes.Child<Image>(page, name + "_Locked").gameObject;
			card.Locked_Overlay = Scenes.Child<Image>(card.LockedPanel, name + "_LockedOverlay");
			card.Chain_Left = Scenes.Child<Image>(card.LockedPanel, name + "_ChainLeft");
			card.Chain_Right = Scenes.Child<Image>(card.LockedPanel, name + "_ChainRight");
			card.Lock = Scenes.Child<Image>(card.LockedPanel, name + "_Lock");
			card.PurchaseButton = Scenes.Child<Image>(card.LockedPanel, name + "_Purchase").gameObject;
			card.PurchaseButton.AddComponent<Button>();
			// The product id is "chapter" plus the id, for example chapter3, and both purchase
			// outcomes are routed to the card.
			IAPButton iap = card.PurchaseButton.AddComponent<IAPButton>();
			iap.productId = "chapter" + id;
			iap.onPurchaseComplete.AddListener(card.OnPurchaseCompleted);
			iap.onPurchaseFailed.AddListener(card.OnPurchaseFailed);
		}

		static void UILevelSelect()
		{
			GameObject root = new GameObject("UI_LevelSelect");
			LevelSelectMenu menu = root.AddComponent<LevelSelectMenu>();
			Scenes.Button(root, "Button_Back", menu.OnButtonTapped_Back);
			GameObject title = Scenes.Child<Text>(root, "Text_Title").gameObject;
			// LocalizedText is added beside the title's Text, the same pairing ModalPrefabs.Label
			// makes.
			menu.Text_Title = title.AddComponent<LocalizedText>();
			menu.Text_Stars = Scenes.Child<Text>(root, "Text_Stars");
			menu.BonusText = Scenes.Child<Text>(root, "BonusText").gameObject;
			menu.controller = Scenes.Child<HorizontalScrollSnap>(root, "ScrollSnap");
			GameObject pages = Scenes.Child<Transform>(menu.controller.gameObject, "Content").gameObject;
			// Page is the template for scroll pages, and the Level built inside it is the template
			// for level buttons.
			menu.PanelTemplate = Scenes.Child<Image>(pages, "Page").gameObject;

			GameObject level = Scenes.Child<Image>(menu.PanelTemplate, "Level").gameObject;
			menu.LevelTemplate = level;
			LevelSelectMenuLevel node = level.AddComponent<LevelSelectMenuLevel>();
			node.LevelText = Scenes.Child<Text>(level, "LevelText");
			node.Locked = Scenes.Child<Image>(level, "Locked");
			// Each star sits inside its own slot image; only the inner star is kept on the node.
			node.Star1 = Scenes.Child<Image>(Scenes.Child<Image>(level, "Star1_Slot").gameObject, "Star1");
			node.Star2 = Scenes.Child<Image>(Scenes.Child<Image>(level, "Star2_Slot").gameObject, "Star2");
			node.Star3 = Scenes.Child<Image>(Scenes.Child<Image>(level, "Star3_Slot").gameObject, "Star3");
			LevelButton tap = level.AddComponent<LevelButton>();
			tap.Menu = menu;
			// The click goes through LevelButton so OnLevelTapped receives the level's GameObject.
			level.AddComponent<Button>().onClick.AddListener(tap.Tapped);
		}
	}

	/// <summary>The level button's onClick as the scene sets it: OnLevelTapped with the button itself as argument.</summary>
	public class LevelButton : MonoBehaviour
	{
		public LevelSelectMenu Menu;
		/// <summary>
		/// Passing this GameObject lets the menu tell which of the copied level buttons was tapped.
		/// </summary>
		public void Tapped() { Menu.OnLevelTapped(gameObject); }
	}
}
