/*
 * Holds static lookup tables for a sprite GUI: single rectangles for graphics and text images,
 * char-keyed maps for number fonts, and nine-key maps for nine-slice panels. The prefix of each
 * field name groups the tables by atlas. All single-rectangle fields share one of two sizes, and
 * every map comes fresh from a small helper, so no two tables share an object. AspectMod turns the
 * 1024 x 768 reference into screen scale factors, and GUIPanel multiplies atlas sizes by them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The old sprite GUI's atlas tables: where each graphic, text image, font glyph and nine-slice
/// piece sits in its texture atlas, plus the factors that scale reference-sized art to the screen.
/// The atlas art is not part of this project, so every table holds plain placeholder rectangles
/// (one blank size per kind); the screens lay out and animate with them all the same.
/// </summary>
public static class GUIAtlas
{
	/// <summary>Screen size over the 1024 x 768 reference layout the art was drawn for.</summary>
	public static Vector2 AspectMod { get { return new Vector2(Screen.width / 1024f, Screen.height / 768f); } }
	/// <summary>
	/// Like AspectMod, this is recomputed from Screen on every read, so it follows resizes; on a
	/// 2048 x 1536 screen it returns 2.
	/// </summary>
	public static float AspectY { get { return AspectMod.y; } }

	/// <summary>
	/// Graphic and Text must stay above the fields that copy them, because static initializers run
	/// in text order; a field placed earlier would copy Rect's zero-size default. Every GRAPHIC
	/// field copies this 64 x 64 value, and since Rect is a struct, changing one field leaves the
	/// others alone.
	/// </summary>
	static readonly Rect Graphic = new Rect(0f, 0f, 64f, 64f);
	/// <summary>
	/// Every TEXT field copies this 256 x 48 rectangle the same way.
	/// </summary>
	static readonly Rect Text = new Rect(0f, 0f, 256f, 48f);

	/// <summary>
	/// Builds a glyph map for every printable ASCII character from space to tilde, 95 entries of 24
	/// x 32 each; any other character has no entry.
	/// </summary>
	static Dictionary<char, Rect> Font()
	{
		Dictionary<char, Rect> map = new Dictionary<char, Rect>();
		// The loop ends after '~' because c is incremented past it before the bound is tested
		// again.
		for (char c = ' '; c <= '~'; c++) map[c] = new Rect(0f, 0f, 24f, 32f);
		return map;
	}

	/// <summary>
	/// Builds exactly the nine keys GUIPanel looks up, each 16 x 16; GUIPanel would skip any piece
	/// whose key were absent.
	/// </summary>
	static Dictionary<string, Rect> NineSlice()
	{
		Dictionary<string, Rect> map = new Dictionary<string, Rect>();
		foreach (string key in new[] { "TL", "TC", "TR", "CL", "CC", "CR", "BL", "BC", "BR" }) map[key] = new Rect(0f, 0f, 16f, 16f);
		return map;
	}

	/// <summary>
	/// Every table is a public, writable static field, so code can swap a rectangle or map at run
	/// time and later readers see the change.
	/// </summary>
	public static Rect AboutAtlas_GRAPHIC_CrystalBGPanel = Graphic;
	/// <summary>
	/// Each map field holds its own instance from NineSlice or Font, so editing one map leaves
	/// every other table unchanged.
	/// </summary>
	public static Dictionary<string, Rect> ChapterAtlas_9SLICE_ChapterLockedDimmer = NineSlice();
	public static Rect ChapterAtlas_GRAPHIC_ArrowLeft = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ArrowRight = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_Blocks = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_BlocksDimmed = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_BonusLevelIcons = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_BrokenGrassHill1 = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_BrokenGrassHill2 = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_BrokenGrassHill3 = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ChapterButtonBonusLevels = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ChapterButtonGrassyHill = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ChapterButtonGrassyHillDimmed = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ChapterCompletionPanel = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_ChapterIconBG = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_Crayon = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_CrayonDimmed = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_LevelLockedSquareButton = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_LevelSquareButton = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_LockedChapterChainLeft = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_LockedChapterChainRight = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_MediumBlueStar = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_MediumRedCrystal = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_SmallStarBlue = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_SmallStarDark = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_TeddyBear = Graphic;
	public static Rect ChapterAtlas_GRAPHIC_TeddyBearDimmed = Graphic;
	public static Rect HUDAtlas_GRAPHIC_Alarm = Graphic;
	public static Rect HUDAtlas_GRAPHIC_BlueStar = Graphic;
	public static Rect HUDAtlas_GRAPHIC_Crystal = Graphic;
	public static Rect HUDAtlas_GRAPHIC_Fader = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GoggleOverlay = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GreyStar = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GuardamatonPointerDown = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GuardamatonPointerLeft = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GuardamatonPointerRight = Graphic;
	public static Rect HUDAtlas_GRAPHIC_GuardamatonPointerUp = Graphic;
	public static Rect HUDAtlas_GRAPHIC_LargeDPadCircle = Graphic;
	public static Rect HUDAtlas_GRAPHIC_PauseButton = Graphic;
	public static Rect HUDAtlas_GRAPHIC_Present = Graphic;
	public static Rect HUDAtlas_GRAPHIC_RedStar = Graphic;
	public static Rect HUDAtlas_GRAPHIC_SmallDPadCircle = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkGuardPointerDown = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkGuardPointerLeft = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkGuardPointerRight = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkGuardPointerUp = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkScientistPointerDown = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkScientistPointerLeft = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkScientistPointerRight = Graphic;
	public static Rect HUDAtlas_GRAPHIC_WelkScientistPointerUp = Graphic;
	/// <summary>
	/// NUMBERS tables are the char-keyed maps from Font, covering all printable ASCII and not
	/// digits only.
	/// </summary>
	public static Dictionary<char, Rect> HUDAtlas_NUMBERS_WhiteLarge = Font();
	/// <summary>
	/// All TEXT entries share the 256 x 48 size, so text images of different lengths lay out at the
	/// same size.
	/// </summary>
	public static Rect HUDAtlas_TEXT_AlertAllCaptorsAndEscape = Text;
	public static Rect HUDAtlas_TEXT_Bonus = Text;
	public static Rect HUDAtlas_TEXT_Butterflies = Text;
	public static Rect HUDAtlas_TEXT_Challenge = Text;
	public static Rect HUDAtlas_TEXT_Clever = Text;
	public static Rect HUDAtlas_TEXT_Clobber = Text;
	public static Rect HUDAtlas_TEXT_CollectAllItemsAndEscape = Text;
	public static Rect HUDAtlas_TEXT_Collect_All_The_Crystals = Text;
	public static Rect HUDAtlas_TEXT_Collect_The_Butterflies = Text;
	public static Rect HUDAtlas_TEXT_EscapeBeforeTheTimerExpires = Text;
	public static Rect HUDAtlas_TEXT_EscapeWithoutBeingDetected = Text;
	public static Rect HUDAtlas_TEXT_EscapeWithoutUsingAnyItems = Text;
	public static Rect HUDAtlas_TEXT_Greedy = Text;
	public static Rect HUDAtlas_TEXT_Heroic = Text;
	public static Rect HUDAtlas_TEXT_KnockOutAllCaptorsAndEscape = Text;
	public static Rect HUDAtlas_TEXT_NeedMoreCrystals = Text;
	public static Rect HUDAtlas_TEXT_RescueAllCrittersAndEscape = Text;
	public static Rect HUDAtlas_TEXT_Risky = Text;
	public static Rect HUDAtlas_TEXT_Showoff = Text;
	public static Rect HUDAtlas_TEXT_Sneaky = Text;
	public static Rect HUDAtlas_TEXT_Speedy = Text;
	public static Rect HUDAtlas_TEXT_Training = Text;
	public static Rect HUDAtlas_TEXT_UseThisCrystal = Text;
	public static Rect HUDAtlas_TEXT_YouAreOutOfCrystals = Text;
	/// <summary>
	/// The loading atlas has two nine-slice sets, Dark and Standard, each with its own nine keys.
	/// </summary>
	public static Dictionary<string, Rect> LoadingGraphicsAtlas_9SLICE_Dark = NineSlice();
	public static Dictionary<string, Rect> LoadingGraphicsAtlas_9SLICE_Standard = NineSlice();
	public static Rect LoadingGraphicsAtlas_GRAPHIC_BlackSpace = Graphic;
	public static Rect LoadingGraphicsAtlas_GRAPHIC_BonusTallyIllustration = Graphic;
	public static Rect LoadingGraphicsAtlas_GRAPHIC_ContinueButton = Graphic;
	public static Rect LoadingGraphicsAtlas_GRAPHIC_MenuButton = Graphic;
	public static Rect LoadingGraphicsAtlas_GRAPHIC_StartOverButton = Graphic;
	public static Rect LoadingGraphicsAtlas_GRAPHIC_TallyCrystal = Graphic;
	public static Rect LoadingTextAtlas_GRAPHIC_FrameBottom = Graphic;
	public static Rect LoadingTextAtlas_GRAPHIC_FrameCenter = Graphic;
	public static Rect LoadingTextAtlas_GRAPHIC_FrameTop = Graphic;
	public static Dictionary<char, Rect> LoadingTextAtlas_NUMBERS_WhiteStroked = Font();
	public static Dictionary<char, Rect> LoadingTextAtlas_NUMBERS_YellowLevelNumber = Font();
	public static Rect LoadingTextAtlas_TEXT_OrangeHeadingExcellent = Text;
	public static Rect LoadingTextAtlas_TEXT_OrangeHeadingGood = Text;
	public static Rect LoadingTextAtlas_TEXT_OrangeHeadingGreat = Text;
	public static Rect LoadingTextAtlas_TEXT_WhiteStrokedLoading = Text;
	/// <summary>
	/// The Social atlas spells Graphic and Text in mixed case, unlike the uppercase kind names
	/// elsewhere; callers must use these exact names.
	/// </summary>
	public static Rect SocialAtlas_Graphic_FacebookLikeButton = Graphic;
	public static Rect SocialAtlas_Text_BeSocial = Text;
	public static Rect SocialAtlas_Text_Crystalsxfifty = Text;
	public static Rect SocialAtlas_Text_GetFreeCrystals = Text;
	public static Rect SocialAtlas_Text_LikeUs = Text;
	/// <summary>
	/// The four store buttons differ only in the number in their names and all hold the 64 x 64
	/// graphic size.
	/// </summary>
	public static Rect StoreAtlas_GRAPHIC_StoreButton200 = Graphic;
	public static Rect StoreAtlas_GRAPHIC_StoreButton2000 = Graphic;
	public static Rect StoreAtlas_GRAPHIC_StoreButton500 = Graphic;
	public static Rect StoreAtlas_GRAPHIC_StoreButton5000 = Graphic;
	public static Rect TitleAtlas_GRAPHIC_AdExclamation = Graphic;
	public static Rect TitleAtlas_GRAPHIC_BackButton = Graphic;
	/// <summary>
	/// TitleAtlas and LoadingGraphicsAtlas both have a BlackSpace entry; they are separate fields
	/// that start equal.
	/// </summary>
	public static Rect TitleAtlas_GRAPHIC_BlackSpace = Graphic;
	public static Rect TitleAtlas_GRAPHIC_CrystalButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_GearButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_InfoButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_MediaButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_MoreMuckButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_PageDotBlack = Graphic;
	public static Rect TitleAtlas_GRAPHIC_PageDotLight = Graphic;
	public static Rect TitleAtlas_GRAPHIC_SettingsButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_StoreButton = Graphic;
	public static Rect TitleAtlas_GRAPHIC_WhiteSpace = Graphic;
	/// <summary>
	/// Four separate title number fonts, each its own 95-entry map.
	/// </summary>
	public static Dictionary<char, Rect> TitleAtlas_NUMBERS_BlueGradient = Font();
	public static Dictionary<char, Rect> TitleAtlas_NUMBERS_Grey = Font();
	public static Dictionary<char, Rect> TitleAtlas_NUMBERS_Teal = Font();
	public static Dictionary<char, Rect> TitleAtlas_NUMBERS_WhiteStroke = Font();
	public static Rect TitleAtlas_TEXT_CritterTitle = Text;
	public static Rect TitleAtlas_TEXT_EscapeTitle = Text;
	public static Rect TitleAtlas_TEXT_PlayButton = Text;
	public static Rect TitleAtlas_TEXT_Store = Text;
	public static Rect TitleAtlas_TEXT_TheseCrystalsFromPauseMenu = Text;
	/// <summary>
	/// TitleAtlas and LoadingTextAtlas each have their own WhiteStrokedLoading entry.
	/// </summary>
	public static Rect TitleAtlas_TEXT_WhiteStrokedLoading = Text;
}
