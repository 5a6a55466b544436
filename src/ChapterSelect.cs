/*
 * Builds and runs the horizontally scrolling chapter select screen, including a social-reward page
 * and in-app purchase of locked chapters. Setup loads the atlases, creates one sprite layer and
 * fills static dictionaries keyed by chapter index, then calls Redraw, which lays out every sprite
 * around the shared scroll offset TouchX. Once the component starts, a coroutine runs DoUpdate at
 * the end of each frame. There DoClick turns mouse edges into taps or drags that move TouchX, and
 * DoUpdate eases TouchX onto the nearest page and redraws. Taps start coroutines that open a
 * chapter or the level select, go back, or start a purchase whose completion callback unlocks the
 * chapter and re-displays the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class deals with the Chapter Select and In-App Purchase dialogues
/// </summary>
public class ChapterSelect : MonoBehaviour {

    /// <summary>
    /// The button to go back to the main menu
    /// </summary>
    public static Sprite ButtonBack;

    /// <summary>
    /// The image used for displaying the current active page
    /// </summary>
    public static Sprite ImgActivePage;

    /// <summary>
    /// The sprite for the Loading screen
    /// </summary>
    public static Sprite Loading;

    /// <summary>
    /// The background panel for the loading screen
    /// </summary>
    public static Sprite LoadingBG;

    /// <summary>
    /// The "Critter" part of the "Critter Escape" logo for the Chapter Select functionality
    /// </summary>
    public static Sprite CritterText;

    /// <summary>
    /// The "Escape" part of the "Critter Escape" logo for the Chapter Select functionality
    /// </summary>
    public static Sprite EscapeText;

    /// <summary>
    /// The image for the challenge image
    /// </summary>
    public static Sprite ChallengeCountImg;

    /// <summary>
    /// The actual text label for showing the challenge counter
    /// </summary>
    public static TextLabel ChallengeCountText;

    /// <summary>
    /// The image for the crystal image
    /// </summary>
    public static Sprite CrystalCountImg;

    /// <summary>
    /// The actual text label for the showing the crystal count in the Chapter Select functionality
    /// </summary>
    public static TextLabel CrystalCountText;

    /// <summary>
    /// The button for the facebook like button
    /// </summary>
    public static Sprite FacebookLikeButton;

    /// <summary>
    /// The text for the description of the Like Us for 50 Crystal offer
    /// </summary>
    public static Sprite FreeCrystalsAmount;

    /// <summary>
    /// The text for the Get Free Crystals button on the Chapter Select screen
    /// </summary>
    public static Sprite GetFreeCrystals;

    /// <summary>
    /// The Like Us for 50 Crystal offer text
    /// </summary>
    public static Sprite LikeUs;

    /// <summary>
    /// Gets or sets a value indicating whether the error panel is currently being shown to the player.
    /// </summary>
    public static bool ShowingErrorPanel = false;

    /// <summary>
    /// Stores whether or not the user is currently in the process of making a purchase.
    /// </summary>
    public static bool IsMakingPurchase = false;

    /// <summary>
    /// The variable used to determine whether the player can avoid the dialogue: in this case, making the dialogue unskippable.
    /// </summary>
    public static bool CannotSkipDialogue = false;

    /// <summary>
    /// Dragging variables
    /// </summary>
    protected Vector2 mouseDown, mouseUp, mouseHold;
    /// <summary>
    /// Primary button state in the previous and the current DoUpdate; DoClick compares the two to
    /// find press and release edges.
    /// </summary>
    protected bool mouseDownLastFrame = false;
    protected bool mouseDownThisFrame = false;

    /// <summary>
    /// The current zone
    /// </summary>
    public static float activeZone;

    /// <summary>
    /// The current chapter
    /// </summary>
    public static float activeChapter;

    /// <summary>
    /// The current page
    /// </summary>
    public static float activePage;

    /// <summary>
    /// The page index of the last chapter (the chapter count less one).
    /// </summary>
    public static float lastChapter;

    /// <summary>
    /// Touch and velocity info
    /// </summary>
    public static float TouchX, TouchXAccel;

    /// <summary>
    /// The last distance traveled by the current input
    /// </summary>
    public static float lastDistance;

    /// <summary>
    /// Whether are currently holding or not
    /// </summary>
    public static bool Holding;

    /// <summary>
    /// How long have we been holding?
    /// </summary>
    public static float HoldCounter;

    /// <summary>
    /// The modifier for how fast we should scroll
    /// </summary>
    public static float dMod = 0.57F;

    /// <summary>
    /// Whether or not we are currently loading a level
    /// </summary>
    public static bool isLoadingLevel;

    /// <summary>
    /// The level that will be loaded
    /// </summary>
    public static int LevelToLoad;

    /// <summary>
    /// The time started for the the loading background
    /// </summary>
    public static float TimeStarted;

    /// <summary>
    /// Singleton reference to this class.
    /// </summary>
    public static ChapterSelect ChapterSelectInstance;

    /// <summary>
    /// The zone sprites
    /// </summary>
    public static Dictionary<int, Sprite> ZoneBGSprites;

    /// <summary>
    /// The chapter container sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterCtnrSprites;

    /// <summary>
    /// The chapter completion sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterCBarSprites;

    /// <summary>
    /// The chapter logo sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterLogoSprites;

    /// <summary>
    /// The chapter name sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterNameSprites;

    /// <summary>
    /// The chapter text sprites
    /// </summary>
    public static Dictionary<int, TextLabel> ChapterTextSprites;

    /// <summary>
    /// The chapter star sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterStarSprites;

    /// <summary>
    /// The inactive page sprites
    /// </summary>
    public static Dictionary<int, Sprite> InactivePageSprites;

    /// <summary>
    /// The left chain sprites
    /// </summary>
    public static Dictionary<int, Sprite> LeftChainSprites;

    /// <summary>
    /// The right chain sprites
    /// </summary>
    public static Dictionary<int, Sprite> RightChainSprites;

    /// <summary>
    /// The chapter purchase button sprites
    /// </summary>
    public static Dictionary<int, Sprite> ChapterLockSprites;

    /// <summary>
    /// Whether the chapter is locked or not
    /// </summary>
    public static Dictionary<int, bool> ChapterLocks;

    /// <summary>
    /// The overlay panels for when we can't click a level
    /// </summary>
    public static Dictionary<int, GUIPanel> ChapterModals;

    /// <summary>
    /// Any Sprite objects specific to the broken grass hill chapter
    /// </summary>
    public static Sprite GH_BG, GH_P1, GH_P2, GH_P3, GH_I1, GH_I2, GH_I3;

    /// <summary>
    /// Current Chapter and Zone
    /// </summary>
    protected int cIndex;
    /// <summary>
    /// Set together with cIndex when a tap hits a chapter. cIndex then picks which chapter's
    /// sprites the purchase or open animation scales, and where GotoLevelSelect goes.
    /// </summary>
    protected int zIndex;

    /// <summary>
    /// Whether or not the user tapped on a button
    /// </summary>
    protected bool isTapped;

    /// <summary>
    /// Layer index returned by SpriteCollection.AddLayer in Setup. ShowPurchaseDialogue uses it to
    /// remove and re-add the overlay sprite, so Setup must have run before any purchase dialogue is
    /// shown.
    /// </summary>
    public static int mLoadingLayer;
    /// <summary>
    /// Title atlas material kept static so that ShowPurchaseDialogue can build a replacement
    /// LoadingBG sprite outside Setup.
    /// </summary>
    public static Material mTitleAtlas;
    /// <summary>
    /// False after Setup until the first press that DoClick sees. DoUpdate only eases TouchX toward
    /// a page once this is true, so the offset Setup computes stays put until the player touches.
    /// </summary>
    public static bool HasTouched;

    /// <summary>
    /// The product identifier of the chapter currently being purchased
    /// </summary>
    private string selectedSKU;

    /// <summary>
    /// Sets up the chapter select menu
    /// </summary>
    /// <returns>
    /// The layer holding the menu's sprites.
    /// </returns>
    public static int Setup() {

        // Loads the shared, the language-specific and the title atlases; the language-specific
        // ones are found by inserting CritterEscape.CurrentLanguage twice into the resource path,
        // once as folder and once as file suffix.
        HasTouched = false;
        Material mStoreBG = Resources.Load("GUI/Materials/Backgrounds/mStoreBG") as Material;
        Material mChapterSelectAtlas = Resources.Load("GUI/Materials/Generic/mChapterAtlas") as Material;
        Material mLiteAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/mLiteAtlas_" + CritterEscape.CurrentLanguage) as Material;
        mTitleAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/mTitleAtlas_" + CritterEscape.CurrentLanguage) as Material;

        // Cleared so that a fresh Setup starts with CoroutineUpdate handling input rather than
        // loading a level.
        isLoadingLevel = false;

        // Every sprite of the screen goes into this one new layer; its index is both returned and
        // stored for later overlay rebuilding.
        int layer = SpriteCollection.AddLayer();
        mLoadingLayer = layer;

        // The maps are recreated on each Setup and keyed by chapter index, but not every map holds
        // every chapter. Chapter 6 has no container, logo, completion bar or star, and modal,
        // chain and lock entries exist only for locked chapters. Redraw and DoClick rely on these
        // gaps matching the branches they take.
        ZoneBGSprites = new Dictionary<int, Sprite>();
        ChapterCtnrSprites = new Dictionary<int, Sprite>();
        ChapterCBarSprites = new Dictionary<int, Sprite>();
        ChapterLogoSprites = new Dictionary<int, Sprite>();
        ChapterNameSprites = new Dictionary<int, Sprite>();
        ChapterTextSprites = new Dictionary<int, TextLabel>();
        ChapterStarSprites = new Dictionary<int, Sprite>();
        InactivePageSprites = new Dictionary<int, Sprite>();
        LeftChainSprites = new Dictionary<int, Sprite>();
        RightChainSprites = new Dictionary<int, Sprite>();
        ChapterLockSprites = new Dictionary<int, Sprite>();
        ChapterModals = new Dictionary<int, GUIPanel>();
        ChapterLocks = new Dictionary<int, bool>();

        // lastChapter starts at -1 and rises once per chapter below, ending at the chapter count
        // minus one; seven chapters give 6. lastChapterChallengeCount sums the earned values of
        // the ordinary chapters for the overall counter.
        lastChapter = -1;
        int lastChapterChallengeCount = 0;
        foreach (ZoneData z in CritterEscape.Zones) {
            // One full-screen background per zone, keyed by zone index and cut from the top-left
            // 1024 by 1024 region of the store background material.
            Sprite curBG = new Sprite(mStoreBG);
            SpriteCollection.PushBack(layer, curBG);
            curBG.TexturePosition = new Rect(0, 0, 1024f, 1024f);
            ZoneBGSprites.Add(z.Index, curBG);
            foreach (ChapterData c in z.Chapters) {
                // Chapter 6 is built as a composite button from a background, three piece graphics
                // and three icons. These live in the static GH_ fields rather than the
                // dictionaries, and this chapter is never locked. It still gets a name sprite and
                // a text label so that Redraw's shared code can place them.
                if (c.Index == 6) {
                    ChapterLocks.Add(c.Index, false);

                    GH_BG = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_BG);

                    GH_P1 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_P1);
                    GH_P1.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_BrokenGrassHill1);

                    GH_P2 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_P2);
                    GH_P2.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_BrokenGrassHill2);

                    GH_P3 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_P3);
                    GH_P3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_BrokenGrassHill3);

                    GH_I1 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_I1);

                    GH_I2 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_I2);
                    GH_I2.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_TeddyBearDimmed);

                    GH_I3 = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, GH_I3);
                    GH_I3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_CrayonDimmed);

                    Sprite curChapterNameCtnr = new Sprite(mTitleAtlas);
                    SpriteCollection.PushBack(layer, curChapterNameCtnr);
                    ChapterNameSprites.Add(c.Index, curChapterNameCtnr);

                    TextLabel curChapterNameTxt = new TextLabel(layer, mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke);
                    ChapterTextSprites.Add(c.Index, curChapterNameTxt);

                    // With all three GHP flags set, the full button is shown, the pieces and icons
                    // are hidden, and the label shows the total number of butterflies collected.
                    if (CritterEscape.GHP1 && CritterEscape.GHP2 && CritterEscape.GHP3) {
                        GH_BG.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ChapterButtonGrassyHill);
                        GH_P1.Alpha = 0f;
                        GH_P2.Alpha = 0f;
                        GH_P3.Alpha = 0f;
                        GH_I1.Alpha = 0f;
                        GH_I2.Alpha = 0f;
                        GH_I3.Alpha = 0f;
                        curChapterNameTxt.SetText(CritterEscape.TotalButterfliesCollected.ToString());
                        curChapterNameCtnr.TexturePosition = new Rect(c.guiTextRect);
                    }
                    else {
                        // Otherwise the dimmed button is used. Each piece shows at full alpha if
                        // its flag is set and at 0.2 if not, and its icon switches between the lit
                        // and the dimmed graphic; the icons stay fully opaque either way.
                        GH_BG.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ChapterButtonGrassyHillDimmed);
                        if (CritterEscape.GHP1) {
                            GH_I1.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_Blocks);
                            GH_P1.Alpha = 1f;
                            GH_I1.Alpha = 1f;
                        }
                        else {
                            GH_I1.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_BlocksDimmed);
                            GH_P1.Alpha = 0.2f;
                            GH_I1.Alpha = 1f;
                        }
                        if (CritterEscape.GHP2) {
                            GH_I2.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_TeddyBear);
                            GH_P2.Alpha = 1f;
                            GH_I2.Alpha = 1f;
                        }
                        else {
                            GH_I2.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_TeddyBearDimmed);
                            GH_P2.Alpha = 0.2f;
                            GH_I2.Alpha = 1f;
                        }
                        if (CritterEscape.GHP3) {
                            GH_I3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_Crayon);
                            GH_P3.Alpha = 1f;
                            GH_I3.Alpha = 1f;
                        }
                        else {
                            GH_I3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_CrayonDimmed);
                            GH_P3.Alpha = 0.2f;
                            GH_I3.Alpha = 1f;
                        }
                    }
                }
                else {
                    // Ordinary chapters get a container, logo, completion bar, name, numeric label
                    // and star, each pushed onto the layer in this order.
                    Sprite curChapterIconBG = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, curChapterIconBG);
                    curChapterIconBG.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ChapterIconBG);
                    ChapterCtnrSprites.Add(c.Index, curChapterIconBG);

                    Sprite curChapterIconLogo;
                    // Logos of chapters 2 and 3 come from the language-specific lite atlas and all
                    // others from the generic chapter atlas. Both use the rectangle in
                    // c.guiLogoRect, so that rectangle has to refer to the matching atlas.
                    if (c.Index == 2 || c.Index == 3) {
                        curChapterIconLogo = new Sprite(mLiteAtlas);
                    }
                    else {
                        curChapterIconLogo = new Sprite(mChapterSelectAtlas);
                    }
                    SpriteCollection.PushBack(layer, curChapterIconLogo);
                    curChapterIconLogo.TexturePosition = new Rect(c.guiLogoRect);
                    ChapterLogoSprites.Add(c.Index, curChapterIconLogo);

                    Sprite curChapterCBar = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, curChapterCBar);
                    curChapterCBar.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ChapterCompletionPanel);
                    ChapterCBarSprites.Add(c.Index, curChapterCBar);

                    Sprite curChapterNameCtnr = new Sprite(mTitleAtlas);
                    SpriteCollection.PushBack(layer, curChapterNameCtnr);
                    curChapterNameCtnr.TexturePosition = new Rect(c.guiTextRect);
                    ChapterNameSprites.Add(c.Index, curChapterNameCtnr);

                    TextLabel curChapterNameTxt = new TextLabel(layer, mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke);
                    ChapterTextSprites.Add(c.Index, curChapterNameTxt);

                    Sprite curChapterStar = new Sprite(mChapterSelectAtlas);
                    SpriteCollection.PushBack(layer, curChapterStar);
                    curChapterStar.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_MediumBlueStar);
                    ChapterStarSprites.Add(c.Index, curChapterStar);

                    // Lock rules: everything unlocks when AllLevelsArePlayable is set, and only
                    // chapters 2, 3 and 4 can ever be locked. When ProductionAPI matches the value
                    // tested below, they unlock once GetAchievementCount reaches (Index - 1) * 36,
                    // so chapter 2 needs 36, chapter 3 needs 72 and chapter 4 needs 108. Otherwise
                    // they unlock when the saved int CHP2, CHP3 or CHP4 equals 1, which
                    // UnlockChapter writes after a purchase.
                    bool isLocked = true;
                    if (CritterEscape.AllLevelsArePlayable) {
                        isLocked = false;
                    }
                    else if (CritterEscape.ProductionAPI == CritterEscape.ProductionAPIs.BEMOBI) {
                        if (c.Index == 2 || c.Index == 3 || c.Index == 4) {
                            if (CritterEscape.GetAchievementCount() >= (c.Index - 1) * 36) {
                                isLocked = false;
                            }
                        }
                        else {
                            isLocked = false;
                        }
                    }
                    else {
                        if (c.Index == 2 || c.Index == 3 || c.Index == 4) {
                            if (PreviewLabs.PlayerPrefs.GetInt(string.Format("CHP{0}",c.Index)) == 1) { 
                                isLocked = false;
                            }
                        }
                        else {
                            isLocked = false;
                        }
                    }
                    // Recorded for every chapter except 6. DoClick reads it to choose between
                    // purchase and opening, and Redraw reads it to know whether the lock sprites
                    // exist.
                    ChapterLocks.Add(c.Index, isLocked);

                    // Locked chapters get a dimming panel sized 314 by 316 times the aspect
                    // modifier, two chain sprites and a lock button. The numeric label becomes a
                    // price, or the achievement threshold under the tested production API, and the
                    // star and completion bar are hidden.
                    if (isLocked) {
                        GUIPanel curChapterModal = new GUIPanel(layer, mChapterSelectAtlas, GUIAtlas.ChapterAtlas_9SLICE_ChapterLockedDimmer);
                        curChapterModal.SetSize(new Vector2(GUIAtlas.AspectMod.x * 314f, GUIAtlas.AspectMod.y * 316f));
                        ChapterModals.Add(c.Index, curChapterModal);

                        Sprite curLeftChain = new Sprite(mChapterSelectAtlas);
                        SpriteCollection.PushBack(layer, curLeftChain);
                        curLeftChain.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_LockedChapterChainLeft);
                        LeftChainSprites.Add(c.Index, curLeftChain);

                        Sprite curRightChain = new Sprite(mChapterSelectAtlas);
                        SpriteCollection.PushBack(layer, curRightChain);
                        curRightChain.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_LockedChapterChainRight);
                        RightChainSprites.Add(c.Index, curRightChain);

                        Sprite curChapterLock = new Sprite(mChapterSelectAtlas);
                        SpriteCollection.PushBack(layer, curChapterLock);
                        curChapterLock.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_LevelLockedSquareButton);
                        ChapterLockSprites.Add(c.Index, curChapterLock);

                        curChapterNameTxt.FontMaterial = ChapterSelect.mTitleAtlas;
                        if (CritterEscape.ProductionAPI == CritterEscape.ProductionAPIs.BEMOBI) {
                            curChapterNameTxt.FontMap = GUIAtlas.TitleAtlas_NUMBERS_Grey;
                            // The threshold text is padded with three leading spaces; chapter 3
                            // gives the spaces, then 72, then the fixed suffix.
                            curChapterNameTxt.SetText("   " + ((c.Index - 1) * 36) + "S U");
                        }
                        else {
                            curChapterNameTxt.FontMap = GUIAtlas.TitleAtlas_NUMBERS_BlueGradient;
                            curChapterNameTxt.SetText("   $0.99");
                        }

                        curChapterStar.Alpha = 0f;
                        curChapterCBar.Alpha = 0f;
                    }
                    else if (c.Index == 0) {
                        curChapterStar.Alpha = 0f;
                    }
                    else if (c.Index == 5) {
                        // Chapter 5 switches its container to the bonus-levels button and counts
                        // completed bonus levels in a row. Keys L133 to L147 are read for i from 1
                        // to 15, and counting stops at the first whose C value is 0. If the first
                        // four are complete and the fifth is not, the label reads 4/15 even when
                        // later ones are complete.
                        curChapterIconBG.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ChapterButtonBonusLevels);
                        curChapterStar.Alpha = 0f;
                        int curChapterStarCount = 0;
                        for (int i = 1; i <= 15; i++) {
                            if (CritterEscape.LevelData["L" + (i + 132)]["C"] == 0) {
                                break;
                            }
                            curChapterStarCount++;
                        }
                        curChapterNameTxt.SetText(curChapterStarCount + "/15");
                    }
                    else {
                        // Other unlocked chapters sum the A value of each level's save entry,
                        // keyed by L plus the level index plus one, against three per level. A
                        // chapter of 12 levels with 20 earned shows 20/36. Only this branch adds
                        // to lastChapterChallengeCount.
                        int curChapterStarCount = 0;
                        foreach (LevelData l in c.Levels) {
                            curChapterStarCount += CritterEscape.LevelData["L" + (l.Index + 1)]["A"];
                        }
                        curChapterNameTxt.SetText(curChapterStarCount + "/" + (c.Levels.Count * 3));

                        lastChapterChallengeCount += curChapterStarCount;
                    }
                }
                // Counted for every chapter, including chapter 6 and locked ones, so lastChapter
                // follows the page count rather than the unlocked count.
                lastChapter++;
            }
        }

        // Inactive Page Dot Sprite
        foreach (ZoneData z in CritterEscape.Zones) {
            // A black page dot is created for every chapter in a second pass after all chapter
            // sprites; the social page gets its own dot under key -1 below.
            foreach (ChapterData c in z.Chapters) {
                Sprite curInactivePageDot = new Sprite(mTitleAtlas);
                SpriteCollection.PushBack(layer, curInactivePageDot);
                curInactivePageDot.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_PageDotBlack);
                InactivePageSprites.Add(c.Index, curInactivePageDot);
            }
        }

        // Facebook Like Button Sprite
        Material mSocialAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/mSocialAtlas_" + CritterEscape.CurrentLanguage) as Material;
        // The social page sits one page to the left of chapter 0. Its sprites come from the
        // language-specific social atlas, and Redraw lays them out at an offset of minus one page.
        FacebookLikeButton = new Sprite(mSocialAtlas);
        SpriteCollection.PushBack(layer, FacebookLikeButton);
        FacebookLikeButton.TexturePosition = new Rect(GUIAtlas.SocialAtlas_Graphic_FacebookLikeButton);

        FreeCrystalsAmount = new Sprite(mSocialAtlas);
        SpriteCollection.PushBack(layer, FreeCrystalsAmount);
        FreeCrystalsAmount.TexturePosition = new Rect(GUIAtlas.SocialAtlas_Text_Crystalsxfifty);

        GetFreeCrystals = new Sprite(mSocialAtlas);
        SpriteCollection.PushBack(layer, GetFreeCrystals);
        GetFreeCrystals.TexturePosition = new Rect(GUIAtlas.SocialAtlas_Text_GetFreeCrystals);

        LikeUs = new Sprite(mSocialAtlas);
        SpriteCollection.PushBack(layer, LikeUs);
        LikeUs.TexturePosition = new Rect(GUIAtlas.SocialAtlas_Text_LikeUs);

        // Facebook Inactive Page Dot Sprite
        Sprite curFacebookInactivePageDot = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, curFacebookInactivePageDot);
        curFacebookInactivePageDot.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_PageDotBlack);
        InactivePageSprites.Add(-1, curFacebookInactivePageDot);

        // Chapter Level Count
        ChallengeCountImg = new Sprite(mChapterSelectAtlas);
        SpriteCollection.PushBack(layer, ChallengeCountImg);
        ChallengeCountImg.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_MediumBlueStar);
        // The overall counter in the bottom-left shows the summed chapter values against a fixed
        // total of 396; the counter on the right shows CritterEscape.PlayerCrystals.
        ChallengeCountText = new TextLabel(layer, mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke);
        ChallengeCountText.Kerning = -2f;
        ChallengeCountText.SetText(lastChapterChallengeCount + "/396");

        CrystalCountImg = new Sprite(mChapterSelectAtlas);
        SpriteCollection.PushBack(layer, CrystalCountImg);
        CrystalCountImg.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_MediumRedCrystal);
        CrystalCountText = new TextLabel(layer, mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke);
        CrystalCountText.Kerning = -2f;
        CrystalCountText.SetText(CritterEscape.PlayerCrystals.ToString());

        // Buttons
        ButtonBack = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, ButtonBack);
        ButtonBack.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BackButton);

        // image
        ImgActivePage = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, ImgActivePage);
        ImgActivePage.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_PageDotLight);

        // Logos
        CritterText = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, CritterText);
        CritterText.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_CritterTitle);

        EscapeText = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, EscapeText);
        EscapeText.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_EscapeTitle);

        // Loading Panel and Text
        LoadingBG = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, LoadingBG);
        LoadingBG.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BlackSpace);
        // The overlay and the loading text start invisible. PurchaseChapter and GotoLevelSelect
        // raise their alpha, and ShowPurchaseDialogue replaces the overlay sprite.
        LoadingBG.Alpha = 0f;

        Loading = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, Loading);
        Loading.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_WhiteStrokedLoading);
        Loading.Alpha = 0f;

        // Initialize stuff
        HoldCounter = 0;
        lastDistance = 0;
        // The first page shown is the player's current chapter, clamped at 0 so that a negative
        // CurrentChapter does not open on the social page.
        activePage = CritterEscape.CurrentChapter;
        if (activePage < 0) {
            activePage = 0;
        }
        // Scroll offset for that page: pages are dMod screen widths apart, and later pages need a
        // more negative TouchX. With a 1000 pixel wide screen and page 2, TouchX = 2 * -1000 *
        // 0.57 = -1140.
        TouchX = (activePage) * -Screen.width * dMod;
        TimeStarted = Time.time;
        TouchXAccel = 0;
        Holding = false;

        // Lays everything out once so the screen is right before the first DoUpdate; the
        // dictionaries must be filled first because Redraw indexes them.
        Redraw(Screen.width, Screen.height);

        return layer;
    }

    /// <summary>
    /// Resets the positions, useful for reopening this class.
    /// </summary>
    public static void ResetPositions() {
        // Zeroes the page trackers and the scroll offset, so the next Redraw centres chapter 0;
        // Setup overwrites activePage and TouchX from CritterEscape.CurrentChapter when it runs.
        activeZone = 0;
        activeChapter = 0;
        activePage = 0;
        TouchX = 0;
    }

    /// <summary>
    /// Changes the background size when the screen resolution changes.
    /// </summary>
    /// <param name='screenWidth'>
    /// The new screen width
    /// </param>
    /// <param name='screenHeight'>
    /// The new screen height
    /// </param>
    public static void Redraw(int screenWidth, int screenHeight) {
        // Every paged sprite is centred on TouchX + zoneInc * page + zoneX, so a page sits
        // mid-screen when TouchX equals -zoneInc * page. With width 1000, zoneInc is 570. At
        // TouchX 0, chapter 2 is centred at 1640, off screen; at TouchX -1140 it is centred at
        // 500, the middle.
        float width = screenWidth;
        float height = screenHeight;
        float zoneX = width * 0.5f;
        float zoneY = height * 0.5f;
        float zoneInc = width * dMod;

        // All pixel offsets and sizes are written for a reference layout and multiplied by the
        // aspect modifiers, x for horizontal values and y for vertical ones.
        float modX = GUIAtlas.AspectMod.x;
        float modY = GUIAtlas.AspectMod.y;

        foreach (ZoneData z in CritterEscape.Zones) {
            // Zone backgrounds fill the screen and do not scroll with TouchX.
            ZoneBGSprites[z.Index].ScreenPosition = new Rect(0, 0, screenWidth, screenHeight);

            foreach (ChapterData c in z.Chapters) {
                // Chapter 6 places its static pieces with fixed per-piece offsets, so the pieces
                // and icons line up on the button background. Its label is right-aligned to the
                // page centre because x subtracts the label's full width.
                if (c.Index == 6) {
                    GH_BG.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - GH_BG.TexturePosition.width * modX * 0.5f,
                        zoneY - (GH_BG.TexturePosition.height - 45f) * modY * 0.5f,
                        GH_BG.TexturePosition.width * modX,
                        GH_BG.TexturePosition.height * modY);
                    GH_P1.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - 172f * modX,
                        zoneY - (GH_P1.TexturePosition.height - 35f) * modY * 0.5f,
                        GH_P1.TexturePosition.width * modX,
                        GH_P1.TexturePosition.height * modY);
                    GH_P2.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - 21f * modX,
                        zoneY - (GH_P2.TexturePosition.height - 19f) * modY * 0.5f,
                        GH_P2.TexturePosition.width * modX,
                        GH_P2.TexturePosition.height * modY);
                    GH_P3.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - 146f * modX,
                        zoneY + 26f * modY,
                        GH_P3.TexturePosition.width * modX,
                        GH_P3.TexturePosition.height * modY);
                    GH_I1.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - 140f * modX,
                        zoneY - (GH_I1.TexturePosition.height + 33f) * modY * 0.5f,
                        GH_I1.TexturePosition.width * modX,
                        GH_I1.TexturePosition.height * modY);
                    GH_I2.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX + 40f * modX,
                        zoneY - (GH_I2.TexturePosition.height + 33f) * modY * 0.5f,
                        GH_I2.TexturePosition.width * modX,
                        GH_I2.TexturePosition.height * modY);
                    GH_I3.ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - 40f * modX,
                        zoneY + 48f * modY,
                        GH_I3.TexturePosition.width * modX,
                        GH_I3.TexturePosition.height * modY);

                    ChapterNameSprites[c.Index].ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - c.guiTextRect.width * 0.5f * modX,
                        zoneY - (235f * modY) * 0.5f,
                        c.guiTextRect.width * modX,
                        c.guiTextRect.height * modY);
                    ChapterTextSprites[c.Index].SetPosition(new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - ChapterTextSprites[c.Index].TotalWidth * modX,
                        zoneY - (ChapterTextSprites[c.Index].TotalHeight - 255f) * modY * 0.5f,
                        0, 0));
                }
                else {
                    // Placement uses the container texture rectangle's size, while the drawn size
                    // is fixed at 345 by 345 scaled.
                    ChapterCtnrSprites[c.Index].ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - ChapterCtnrSprites[c.Index].TexturePosition.width * modX * 0.5f,
                        zoneY - (ChapterCtnrSprites[c.Index].TexturePosition.height - 45f) * modY * 0.5f,
                        345f * modX,
                        345f * modY);
                    // Chapter 0 places no completion bar and puts its label 70 units left of
                    // centre. Chapters 1 to 4 centre the completion bar and the label, the label
                    // shifted 20 units left, with chapter 2's logo set lower than the rest.
                    // Chapter 5 only places its label here.
                    if (c.Index == 0) {
                        ChapterLogoSprites[c.Index].ScreenPosition = new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - (c.guiLogoRect.width * 0.5f - 4f) * modX,
                            zoneY - (c.guiLogoRect.height - 110f) * modY * 0.5f,
                            c.guiLogoRect.width * modX,
                            c.guiLogoRect.height * modY);

                        ChapterTextSprites[c.Index].SetPosition(new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - 70f * modX,
                            zoneY - (ChapterTextSprites[c.Index].TotalHeight - 265f) * modY * 0.5f,
                            0, 0));

                    }
                    else if (c.Index <= 4) {
                        ChapterCBarSprites[c.Index].ScreenPosition = new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - ChapterCBarSprites[c.Index].TexturePosition.width * 0.5f * modX,
                            zoneY - (ChapterCBarSprites[c.Index].TexturePosition.height - 270f) * modY * 0.5f,
                            ChapterCBarSprites[c.Index].TexturePosition.width * modX,
                            ChapterCBarSprites[c.Index].TexturePosition.height * modY);
                        if (c.Index == 2) {
                            ChapterLogoSprites[c.Index].ScreenPosition = new Rect(
                                TouchX + (zoneInc * c.Index) + zoneX - c.guiLogoRect.width * 0.5f * modX,
                                zoneY - (c.guiLogoRect.height - 65f) * modY * 0.5f,
                                c.guiLogoRect.width * modX,
                                c.guiLogoRect.height * modY);
                        }
                        else {
                            ChapterLogoSprites[c.Index].ScreenPosition = new Rect(
                                TouchX + (zoneInc * c.Index) + zoneX - c.guiLogoRect.width * 0.5f * modX,
                                zoneY - (c.guiLogoRect.height - 45f) * modY * 0.5f,
                                c.guiLogoRect.width * modX,
                                c.guiLogoRect.height * modY);
                        }

                        ChapterTextSprites[c.Index].SetPosition(new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - ChapterTextSprites[c.Index].TotalWidth * 0.5f * modX - 20f * modX,
                            zoneY - (ChapterTextSprites[c.Index].TotalHeight - 270f) * modY * 0.5f,
                            0, 0));
                    }
                    else if (c.Index == 5) {
                        ChapterTextSprites[c.Index].SetPosition(new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - 70f * modX,
                            zoneY - (ChapterTextSprites[c.Index].TotalHeight - 265f) * modY * 0.5f,
                            0, 0));
                    }

                    ChapterNameSprites[c.Index].ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX - c.guiTextRect.width * 0.5f * modX,
                        zoneY - (235f * modY) * 0.5f,
                        c.guiTextRect.width * modX,
                        c.guiTextRect.height * modY);

                    ChapterStarSprites[c.Index].ScreenPosition = new Rect(
                        TouchX + (zoneInc * c.Index) + zoneX + 60f * modX,
                        zoneY - (ChapterStarSprites[c.Index].TexturePosition.height - 270f) * modY * 0.5f,
                        (45f) * modX,
                        (42f) * modY);

                    // Locked chapters place the dimming panel, chains and lock button, then move
                    // the label again, lower than the unlocked position, so this later call
                    // decides where a locked label ends up. Only locked chapters have entries in
                    // the modal, chain and lock maps, which is why this guard is needed.
                    if (ChapterLocks[c.Index]) {
                        ChapterModals[c.Index].SetPosition(new Vector2(
                            TouchX + (zoneInc * c.Index) + zoneX,
                            zoneY + 21f * modY));

                        LeftChainSprites[c.Index].ScreenPosition = new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - 180f * modX,
                            zoneY,
                            LeftChainSprites[c.Index].TexturePosition.width * modX,
                            LeftChainSprites[c.Index].TexturePosition.height * modY);
                        RightChainSprites[c.Index].ScreenPosition = new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX + 35f * modX,
                            zoneY,
                            RightChainSprites[c.Index].TexturePosition.width * modX,
                            RightChainSprites[c.Index].TexturePosition.height * modY);

                        ChapterLockSprites[c.Index].ScreenPosition = new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - ChapterLockSprites[c.Index].TexturePosition.width * 0.5f * modX,
                            zoneY - (ChapterLockSprites[c.Index].TexturePosition.height * 0.5f - 20f) * modY,
                            ChapterLockSprites[c.Index].TexturePosition.width * modX,
                            ChapterLockSprites[c.Index].TexturePosition.height * modY);

                        ChapterTextSprites[c.Index].SetPosition(new Rect(
                            TouchX + (zoneInc * c.Index) + zoneX - ChapterTextSprites[c.Index].TotalWidth * 0.5f * modX - 20f * modX,
                            zoneY - (ChapterTextSprites[c.Index].TotalHeight - 290f) * modY * 0.5f,
                            0, 0));
                    }
                }

                // Page dots do not scroll: they form a row of 40-unit steps centred on the screen.
                // With lastChapter 6 and modX 1, chapter 0's dot is at zoneX + (0 - 3 + 0.5) * 40
                // - 12 = zoneX - 112 and chapter 6's at zoneX + 128. The light active dot uses the
                // same formula with activePage, so it covers the current page's dot.
                InactivePageSprites[c.Index].ScreenPosition = new Rect(
                    zoneX + ((c.Index - (lastChapter * 0.5f) + 0.5f) * 40f * modX) - 12f * modX,
                    zoneY + 220f * GUIAtlas.AspectY,
                    24f * modX,
                    24f * modY);
            }
        }

        // Facebook Like Button Sprite
        FacebookLikeButton.ScreenPosition = new Rect(
            TouchX + (-zoneInc) + zoneX - FacebookLikeButton.TexturePosition.width * modX * 0.5f,
            zoneY - (FacebookLikeButton.TexturePosition.height + 45f) * modY * 0.5f,
            FacebookLikeButton.TexturePosition.width * modX,
            FacebookLikeButton.TexturePosition.height * modY);

        // Facebook Inactive Page Dot Sprite
        InactivePageSprites[-1].ScreenPosition = new Rect(
            zoneX + ((-1f - (lastChapter * 0.5f) + 0.5f) * 40f * modX) - 12f * modX,
            zoneY + 220f * GUIAtlas.AspectY,
            24f * modX,
            24f * modY);
        // The social page is page -1, centred when TouchX equals zoneInc, and its dot is one step
        // left of chapter 0, at zoneX - 152 in the example above. Once the reward is claimed, the
        // text sprite switches to another graphic and only that sprite is placed; before that, the
        // amount, the call-to-action and the offer texts are stacked around the button.
        if (CritterEscape.HasObtainedFreeCrystalsFromFacebook) {
            GetFreeCrystals.TexturePosition = new Rect(GUIAtlas.SocialAtlas_Text_BeSocial);
            GetFreeCrystals.ScreenPosition = new Rect(
                TouchX + (-zoneInc) + zoneX - GetFreeCrystals.TexturePosition.width * modX * 0.5f,
                zoneY - (GetFreeCrystals.TexturePosition.height * 0.5f - 110f) * modY,
                GetFreeCrystals.TexturePosition.width * modX,
                GetFreeCrystals.TexturePosition.height * modY);
        }
        else {
            FreeCrystalsAmount.ScreenPosition = new Rect(
                TouchX + (-zoneInc) + zoneX - FreeCrystalsAmount.TexturePosition.width * modX * 0.5f,
                zoneY - (FreeCrystalsAmount.TexturePosition.height * 0.5f - 150f) * modY,
                FreeCrystalsAmount.TexturePosition.width * modX,
                FreeCrystalsAmount.TexturePosition.height * modY);

            GetFreeCrystals.ScreenPosition = new Rect(
                TouchX + (-zoneInc) + zoneX - GetFreeCrystals.TexturePosition.width * modX * 0.5f,
                zoneY - (GetFreeCrystals.TexturePosition.height * 0.5f - 110f) * modY,
                GetFreeCrystals.TexturePosition.width * modX,
                GetFreeCrystals.TexturePosition.height * modY);

            LikeUs.ScreenPosition = new Rect(
                TouchX + (-zoneInc) + zoneX - LikeUs.TexturePosition.width * modX * 0.5f,
                zoneY - (LikeUs.TexturePosition.height * 0.5f + 150f) * modY,
                LikeUs.TexturePosition.width * modX,
                LikeUs.TexturePosition.height * modY);
        }

        // Chapter Level Count
        CrystalCountImg.ScreenPosition = new Rect(
            width - 30f * modX - CrystalCountImg.TexturePosition.width * modX * 0.5f,
            height - 30f * modY - CrystalCountImg.TexturePosition.height * modY * 0.5f,
            CrystalCountImg.TexturePosition.width * modX,
            CrystalCountImg.TexturePosition.height * modY);
        // The crystal count is right-aligned against the crystal icon with a 10-unit gap, so a
        // longer number grows leftward; the challenge counter starts at a fixed 70 units.
        CrystalCountText.SetPosition(new Rect(
            CrystalCountImg.ScreenPosition.x - (CrystalCountText.TotalWidth + 10f) * modX,
            height - 26f * modY - CrystalCountText.TotalHeight * modY * 0.5f,
            0, 0));

        ChallengeCountImg.ScreenPosition = new Rect(
            15f * modX,
            height - 30f * modY - ChallengeCountImg.TexturePosition.height * modY * 0.5f,
            ChallengeCountImg.TexturePosition.width * modX,
            ChallengeCountImg.TexturePosition.height * modY);
        ChallengeCountText.SetPosition(new Rect(
            70f * modX,
            height - 26f * modY - ChallengeCountText.TotalHeight * modY * 0.5f,
            0, 0));

        // Active Page
        ImgActivePage.ScreenPosition = new Rect(
            zoneX - ((lastChapter * 0.5f) - activePage - 0.5f) * 40f * modX - 12f * modX,
            zoneY + 220f * GUIAtlas.AspectY,
            24f * modX,
            26f * modY);

        // Buttons
        ButtonBack.ScreenPosition = new Rect(
            (65f - ButtonBack.TexturePosition.width * 0.5f) * modX,
            15f * modY,
            ButtonBack.TexturePosition.width * modX,
            ButtonBack.TexturePosition.height * modY);

        // The two title halves are drawn at 80 percent of their texture size and meet mid-screen
        // with a 12-unit gap: Critter ends 6 units left of centre and Escape starts 6 units right
        // of it.
        CritterText.ScreenPosition = new Rect(
            zoneX - (CritterText.TexturePosition.width * 0.8f + 6f) * modX,
            20f * modY,
            CritterText.TexturePosition.width * 0.8f * modX,
            CritterText.TexturePosition.height * 0.8f * modY);

        EscapeText.ScreenPosition = new Rect(
            zoneX + 6f * modX,
            26f * modY,
            EscapeText.TexturePosition.width * 0.8f * modX,
            EscapeText.TexturePosition.height * 0.8f * modY);

        // ScreenPosition
        LoadingBG.ScreenPosition = new Rect(0, 0, screenWidth, screenHeight);
        // The loading text is centred on the screen over the full-screen overlay.
        Loading.ScreenPosition = new Rect(
            zoneX - Loading.TexturePosition.width * modX * 0.5f,
            zoneY - Loading.TexturePosition.height * modY * 0.5f,
            Loading.TexturePosition.width * modX,
            Loading.TexturePosition.height * modY);
    }

    /// <summary>
    /// Closes the screen by destroying this component.
    /// </summary>
	public static void Close() {
        // Destroying the component also stops the coroutines it started; this method does not
        // remove the sprites or reset the static state.
        if (Instance != null) {
            Destroy (Instance);
        }
    }

    /// <summary>
    /// Set in Start together with ChapterSelectInstance; Close reads it.
    /// </summary>
    public static ChapterSelect Instance;

    /// <summary>
    /// Called before Update
    /// </summary>
    void Start() {
        // Publishes this instance and starts the per-frame loop; nothing else in this class calls
        // DoUpdate.
        Instance = this;
        StartCoroutine(CoroutineUpdate());

        ChapterSelectInstance = this;
    }

    IEnumerator CoroutineUpdate() {
        while (true) {
            // Resumes after the frame has rendered, so layout changes made here appear in the next
            // frame.
            yield return new WaitForEndOfFrame();

            // Once a level load is requested, input and scrolling stop, and LoadLevel is called
            // with LevelToLoad on every later frame while the flag stays set.
            if (isLoadingLevel) {
                CritterEscape.LoadLevel(LevelToLoad);
            } else {
                DoUpdate();
            }
        }
    }

    void DoUpdate() {
        // Escape, which also receives the Android back key in Unity, returns to the start menu at
        // once, and the Menu key is ignored; both return before any scroll or click handling.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            CritterEscape.DisplayMenu("StartMenu");
            return;
        } else if (Input.GetKeyDown(KeyCode.Menu)) {
            return;
        }

        // One page width in pixels, equal to Redraw's zoneInc.
        float maxTouch = Screen.width*dMod;
        float touchAmnt = 0;

        if (touchAmnt != 0) {
            TouchX -= touchAmnt;
            // Bounds checks
            if (TouchX > maxTouch*1.48F) {
                TouchX = maxTouch*1.48F;
            }
            if (TouchX < (lastChapter + 1 - 0.52F)*maxTouch*-1.0F) {
                TouchX = (lastChapter + 1 - 0.52F)*maxTouch*-1.0F;
            }

            if (touchAmnt > 0) {
                TouchXAccel = 1;
            } else if (touchAmnt < 0) {
                TouchXAccel = -1;
            }

            Holding = true;
        } else {
            Holding = false;

            // The order matters: sample first, then DoClick, then copy the value to last, or a
            // press or release edge would be missed or seen twice.
            mouseDownThisFrame = Input.GetKey(KeyCode.Mouse0);

            DoClick();

            mouseDownLastFrame = mouseDownThisFrame;
        }

        float newPos = 0;

        // Snapping: newPos is the signed distance TouchX still has to travel, applied below at
        // five times its value per second. A release after moving more than a tenth of a page goes
        // on to the next page in the drag's direction; otherwise it snaps back.
        if (HasTouched) {
            // Math for velocity
            if (TouchX > 0) {
                // TouchX is right of page 0, toward the social page at TouchX = maxTouch. Beyond
                // 1.1 pages, newPos turns negative and pulls back, and between 0.9 and 1.1 it is
                // the remaining gap to maxTouch. Below 0.9, a last drag toward later pages
                // (TouchXAccel 1) aims back at page 0; otherwise newPos stays positive and keeps
                // moving toward the social page.
                newPos = TouchX;
                if (newPos > maxTouch*1.1F) {
                    newPos = (maxTouch - newPos);
                }
                if (newPos > maxTouch*0.9F) {
                    newPos = (maxTouch - newPos);
                } else if (TouchXAccel > 0) {
                    newPos = -(maxTouch - newPos);
                }
            } else {
                // newPos starts as the distance past the last whole page. With maxTouch 570 and
                // TouchX -650 the remainder is 80, more than a tenth. After a drag toward later
                // pages, while not past the last chapter, newPos becomes -(570 - 80) = -490 and
                // TouchX heads to -1140, page 2; otherwise it stays 80 and TouchX heads back to
                // -570, page 1. A remainder above 0.9 after a drag toward earlier pages is sent on
                // to the following page.
                newPos = ((-TouchX)%maxTouch);
                if (newPos > maxTouch*0.1F) {
                    if (TouchXAccel > 0 && TouchX > lastChapter*(-maxTouch)) {
                        newPos = (maxTouch - newPos)*-1;
                    }
                }
                if (newPos > maxTouch*0.9F) {
                    if (TouchXAccel < 0) {
                        newPos = (maxTouch - newPos)*-1;
                    }
                }
            }
        }
        
        // Zone logic
        activePage = Mathf.Round(-TouchX/maxTouch);
        // activePage is the nearest page: -1140 / 570 rounds to 2, and TouchX = maxTouch gives -1,
        // the social page, which matches no chapter in DoClick. activeChapter divides by the full
        // screen width and floors, so -1140 / 1000 gives 1.
        activeChapter = Mathf.Floor(-TouchX/Screen.width);
        
        // Finds the zone holding activeChapter from running totals of chapter counts. With zones
        // of 3 and 4 chapters and activeChapter 4, the loop stops at the second zone because 7 >
        // 4. If no total exceeds it, cZ stays 0.
        int fC = 0, cZ = 0;
        foreach (ZoneData z in CritterEscape.Zones) {
            fC += z.Chapters.Count;
            if (fC > activeChapter) {
                cZ = z.Index;
                break;
            }
        }

        activeZone = cZ;
        // Easing runs only when not dragging and after the first touch. Each frame, TouchX moves
        // by newPos * deltaTime * 5. Once less than one pixel remains, TouchX is set exactly onto
        // the page multiple, so rounding cannot leave a page slightly off centre.
        if (!Holding && HasTouched) {
            TouchX += (newPos*Time.deltaTime)*5f;
            if (Mathf.Abs(newPos) < 1.0F) {
                TouchX = Mathf.Round(TouchX/maxTouch)*maxTouch;
            }
        }

        // The layout is rebuilt only while dragging or while the snap distance changes, so an idle
        // screen skips Redraw; lastDistance keeps this frame's value for the next comparison.
        if (Holding || newPos != lastDistance) {
            Redraw(Screen.width, Screen.height);
        }
        lastDistance = newPos;
    }

    /// <summary>
    /// Turns mouse edges into taps and drags, with mouseDownThisFrame already sampled by DoUpdate.
    /// mouseHold ends every call as this frame's position, so the tap tolerance and the drag step
    /// below both compare with the previous frame, not with the press point.
    /// </summary>
    public void DoClick() {
        float mouseX = Input.mousePosition.x;
        // Input.mousePosition counts y from the bottom, while the sprite rectangles here are
        // tested with y from the top, hence the flip.
        float mouseY = Screen.height - Input.mousePosition.y;
        
        // Dragging variables
        if (!mouseDownLastFrame && mouseDownThisFrame) {
            // On the press edge, the press point is kept in mouseDown for hit tests, and
            // HasTouched turns on, which enables snapping in DoUpdate.
            mouseHold = new Vector2(mouseX, mouseY);
            mouseDown = new Vector2(mouseX, mouseY);
            ChapterSelect.HasTouched = true;
        }
        
        // Level and Arrow Buttons
        if (!isLoadingLevel && !isTapped) {
            // Everything here is skipped while a level load or a chapter tap is in progress.
            // isTapped is set by PurchaseChapter and GotoLevelSelect and cleared again in
            // OnPurchaseFailed.
            if (mouseDownLastFrame && !mouseDownThisFrame) {
                // Chapter Select buttons
                mouseUp = new Vector2(mouseX, mouseY);
                // A tap is a release edge after less than one second of holding; HoldCounter is
                // reset further down only after this test has read it.
                if (HoldCounter < 1.0F) {
                    // Chapter hits also need x within 15 pixels of the previous frame's x;
                    // releasing at 210 after 200 counts, at 220 it does not.
                    if (mouseX - 15 <= mouseHold.x && mouseX + 15 >= mouseHold.x) {
                        foreach (ZoneData z in CritterEscape.Zones) {
                            foreach (ChapterData c in z.Chapters) {
                                // Only the active page is checked
                                if (c.Index == activePage) {
                                    // Only the chapter on the current page is tested, and both the
                                    // press and the release point must lie in the same rectangle,
                                    // so sliding off a button cancels it. Locked chapters start a
                                    // purchase. Chapter 6 opens only when AllLevelsArePlayable or
                                    // all three GHP flags are set, and other chapters open their
                                    // level select.
                                    if (ChapterLocks[c.Index]) {
                                        if (ChapterCtnrSprites[c.Index].ScreenPosition.Contains(mouseDown)) {
                                            if (ChapterCtnrSprites[c.Index].ScreenPosition.Contains(mouseUp)) {
                                                // Hit!
                                                cIndex = c.Index;
                                                zIndex = z.Index;
                                                StartCoroutine(PurchaseChapter(c.Index));
                                            }
                                        }
                                    }
                                    else {
                                        if (c.Index == 6) {
                                            if (GH_BG.ScreenPosition.Contains(mouseDown)) {
                                                if (GH_BG.ScreenPosition.Contains(mouseUp)) {
                                                    if (CritterEscape.AllLevelsArePlayable || (CritterEscape.GHP1 && CritterEscape.GHP2 && CritterEscape.GHP3)) {
                                                        // Hit!
                                                        cIndex = c.Index;
                                                        zIndex = z.Index;
                                                    
                                                        StartCoroutine("GotoLevelSelect");
                                                    }
                                                }
                                            }
                                        }
                                        else {
                                            if (ChapterCtnrSprites[c.Index].ScreenPosition.Contains(mouseDown)) {
                                                if (ChapterCtnrSprites[c.Index].ScreenPosition.Contains(mouseUp)) {
                                                    // Hit!
                                                    cIndex = c.Index;
                                                    zIndex = z.Index;
                                                    StartCoroutine("GotoLevelSelect");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Facebook like button clicked
                    if (FacebookLikeButton.ScreenPosition.Contains(mouseDown)) {
                        // The social and back buttons skip the 15-pixel check and need only the
                        // hold limit plus a press and a release inside the button.
                        if (FacebookLikeButton.ScreenPosition.Contains(mouseUp)) {
                            StartCoroutine("FacebookLikeButtonHit");
                        }
                    }

                    // Back button clicked
                    if (ButtonBack.ScreenPosition.Contains(mouseDown)) {
                        if (ButtonBack.ScreenPosition.Contains(mouseUp)) {
                            StartCoroutine("BackHit");
                        }
                    }
                }
            }
            
            // Dragging holding logic
            if (mouseDownLastFrame && mouseDownThisFrame) {
                // While the button is held across frames, after the first 0.05 seconds TouchX
                // follows the finger by the x change since the last frame. TouchX is clamped
                // between 1.48 pages right and lastChapter + 0.48 pages left; with maxTouch 570
                // and lastChapter 6 that is 843.6 down to -3693.6. TouchXAccel keeps the last
                // direction for snapping, 1 when the finger moved left toward later pages.
                if (HoldCounter > 0.05F) {
                    float maxTouch = Screen.width*dMod;
                    float touchAmnt = mouseHold.x - mouseX;
                    TouchX -= touchAmnt;
                    // Bounds checks
                    if (TouchX > maxTouch*1.48F) {
                        TouchX = maxTouch*1.48F;
                    }
                    if (TouchX < (lastChapter + 1 - 0.52F)*maxTouch*-1.0F) {
                        TouchX = (lastChapter + 1 - 0.52F)*maxTouch*-1.0F;
                    }

                    if (touchAmnt > 0) {
                        TouchXAccel = 1;
                    } else if (touchAmnt < 0) {
                        TouchXAccel = -1;
                    }

                    Holding = true;
                }
                HoldCounter += Time.deltaTime;
            } else {
                HoldCounter = 0;
                Holding = false;
            }
        }
        // Stored on every call, pressed or not, so the next frame measures movement from here.
        mouseHold = new Vector2(mouseX, mouseY);
    }
    
    /// <summary>
    /// Runs after a tap on a locked chapter. It blocks further taps, plays the thump animation and
    /// the purchase sound, and darkens the screen. It then waits 0.4 seconds so the effect is seen,
    /// and asks the billing plugin for the chapter's product.
    /// </summary>
    IEnumerator PurchaseChapter(int theChapter) {
        isTapped = true;
        // cIndex is the tapped chapter set by DoClick; the four scale animations use its
        // container, logo, name and star, which all exist for locked chapters.
        if (cIndex != 5) {
            SelrolinGUIInterpolation.InterpolateGUI(ChapterCtnrSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterLogoSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterNameSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterStarSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
        }
        CritterEscape.PlaySound(CritterEscape.sPurchase, Vector3.zero);
        
        LoadingBG.Alpha = 0.85f;
        yield return new WaitForSeconds(0.4f);

        // The product id is a fixed prefix with the chapter number appended, so chapter 3 gives
        // the prefix followed by 3. It is kept in selectedSKU because the completion handler
        // receives no product id.
        selectedSKU = string.Format("kizstudios.critterescape.chapter{0}", theChapter);
        yield return null;

        // With billing supported, the Processing title shows only the dark overlay, with no alert,
        // and is marked not skippable. AlertButtonClicked and AlertButtonCanceled therefore leave
        // it in place until the purchase handlers clear it.
        if (CritterEscape.AndroidBillingIsSupported == true) {
            ChapterSelect.ShowPurchaseDialogue("Processing", string.Empty, notSkippable: true);
            IsMakingPurchase = true;
            yield return null;
            IAP.purchaseNonconsumableProduct(selectedSKU, ProductPurchaseCompletionHandler);
        }
        else {
            CritterEscape.ShowAlert("Notice", "In-App Billing is not currently enabled on this device.", "Okay");
        }
    }

    /// <summary>
    /// Recovers the chapter number by splitting the product id on the same prefix PurchaseChapter
    /// uses; the text after the prefix must parse as an integer for Convert.ToInt32.
    /// </summary>
    private void UnlockChapter(string sku) {
        string[] split = sku.Split(new string[] { "kizstudios.critterescape.chapter" }, System.StringSplitOptions.None);
        if (split == null || split.Length < 2) {
            Debug.LogError("Invalid SKU returned for chapter purchase.");
        }

        int chapterNumber = System.Convert.ToInt32 (split[1]);

        // For chapters 2 to 4, a purchase event of 0.99 USD is reported, the CHP flag that Setup
        // reads is saved as 1, and CurrentChapter is set so the reopened menu starts on that
        // chapter's page. Other numbers are only logged.
        switch (chapterNumber) {
        case 2:
			Fiksu.UploadPurchase(Fiksu.FiksuPurchaseEvent.EVENT2, 0.99d, "USD");
            PreviewLabs.PlayerPrefs.SetInt("CHP2", 1);
            CritterEscape.CurrentChapter = 2;
            break;
        case 3:
			Fiksu.UploadPurchase(Fiksu.FiksuPurchaseEvent.EVENT3, 0.99d, "USD");
            PreviewLabs.PlayerPrefs.SetInt("CHP3", 1);
            CritterEscape.CurrentChapter = 3;
            break;
        case 4:
            Fiksu.UploadPurchase(Fiksu.FiksuPurchaseEvent.EVENT4, 0.99d, "USD");
            PreviewLabs.PlayerPrefs.SetInt("CHP4", 1);
            CritterEscape.CurrentChapter = 4;
            break;
        default:
            Debug.Log("Purchasing Unknown Chapter [" + chapterNumber + "]");
            break;
        }

        // Switching to NONE and back re-displays the chapter select with the new saved state.
        CritterEscape.DisplayMenu("NONE");
        CritterEscape.DisplayMenu("ChapterSelect");
    }
    
    IEnumerator FacebookLikeButtonHit() {
        SelrolinGUIInterpolation.InterpolateGUI(FacebookLikeButton,
            SelrolinGUIInterpolation.ModTypes.SCALE,
            SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
            new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
        CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
        
        yield return new WaitForSeconds(0.4f);

        // When the reward was already claimed, the button only opens a web page. The first time,
        // 50 crystals go to PlayerCrystalsEarned, and the claim is stored both in memory and in
        // the saved int FFBC, so this branch is not taken again. The menu is then re-displayed, a
        // page is opened and the crystal label is refreshed from PlayerCrystals.
        if (CritterEscape.HasObtainedFreeCrystalsFromFacebook) {
            Application.OpenURL("http://www.puzzlegame.example/facebook.php");
        }
        else {
            CritterEscape.PlayerCrystalsEarned += 50;
            CritterEscape.HasObtainedFreeCrystalsFromFacebook = true;

            PreviewLabs.PlayerPrefs.SetInt("FFBC", 1);

            CritterEscape.DisplayMenu("NONE");
            CritterEscape.DisplayMenu("ChapterSelect");
            Application.OpenURL("http://www.puzzlegame.example/like.html");

            CrystalCountText.SetText(CritterEscape.PlayerCrystals.ToString());
        }
    }

    /// <summary>
    /// Scales the back button, plays a click and waits 0.4 seconds so the effect is seen before
    /// leaving for the start menu.
    /// </summary>
    IEnumerator BackHit() {
        SelrolinGUIInterpolation.InterpolateGUI(ButtonBack, SelrolinGUIInterpolation.ModTypes.SCALE,
            SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1f, 0, 0), new Vector3(1f, 0, 0), 2f);
        CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
        
        yield return new WaitForSeconds(0.4f);

        CritterEscape.DisplayMenu("StartMenu");
    }
    
    IEnumerator GotoLevelSelect() {
        isTapped = true;
        // Chapter 6 has no container, logo or star entries, so those lookups would throw; it skips
        // the animation.
        if (cIndex != 6) {
            SelrolinGUIInterpolation.InterpolateGUI(ChapterCtnrSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterLogoSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterNameSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
            SelrolinGUIInterpolation.InterpolateGUI(ChapterStarSprites[cIndex],
                SelrolinGUIInterpolation.ModTypes.SCALE,
                SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
                new Vector3(1, 0, 0), new Vector3(1, 0, 0), 2F);
        }
        CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
        
        yield return new WaitForSeconds(0.4f);

        // Chapter 0 loads level 0 at once and resets the prologue counter, and chapter 6 loads
        // level 148 directly. Both show the loading overlay and set isLoadingLevel, after which
        // CoroutineUpdate calls LoadLevel. Any other chapter resets the level select scroll and
        // shows the level select for that chapter.
        if (cIndex == 0) {
            CritterEscape.CurrentZone = 0;
            CritterEscape.CurrentChapter = 0;
            CritterEscape.CurrentLevel = 1;
            CritterEscape.CurrentPrologueLevel = 1;
            LoadingBG.Alpha = 0.85f;
            Loading.Alpha = 1f;
            isLoadingLevel = true;
            LevelToLoad = 0;
        }
        else if (cIndex == 6) {
            CritterEscape.CurrentZone = 0;
            CritterEscape.CurrentChapter = 6;
            CritterEscape.CurrentLevel = 1;
            LoadingBG.Alpha = 0.85f;
            Loading.Alpha = 1f;
            isLoadingLevel = true;
            LevelToLoad = 148;
        }
        else {
            LevelSelect.ResetPositions();
            CritterEscape.CurrentZone = 0;
            CritterEscape.CurrentChapter = cIndex;
            CritterEscape.DisplayMenu("LevelSelect");
        }
    }

    /// <summary>
    /// Dismissing an alert clears the error flag and the overlay, except while a non-skippable
    /// dialogue such as Processing is up.
    /// </summary>
    void AlertButtonClicked(string text) {
        if (!CannotSkipDialogue) {
            ShowingErrorPanel = false;
            if (LoadingBG != null) {
                LoadingBG.Alpha = 0F;
            }
        }
    }

    void AlertButtonCanceled() {
        if (!CannotSkipDialogue) {
            ShowingErrorPanel = false;
            if (LoadingBG != null) {
                LoadingBG.Alpha = 0F;
            }
        }
    }

    /// <summary>
    /// Skippable by default.
    /// </summary>
    public static void ShowPurchaseDialogue(string title, string msg) {
        ShowPurchaseDialogue(title, msg, false);
    }

    /// <summary>
    /// Any title other than Processing opens an alert with an Okay button; every title darkens the
    /// screen at 0.85 alpha and sets the dialogue flags.
    /// </summary>
    public static void ShowPurchaseDialogue(string title, string msg, bool notSkippable) {
        if (title != "Processing") {
            CritterEscape.ShowAlert(title, msg, "Okay");
        }
        ShowingErrorPanel = true;
        CannotSkipDialogue = notSkippable;

        // The overlay sprite is removed from the loading layer, and a new one built from
        // mTitleAtlas is pushed onto it, so this also works when LoadingBG was never created; it
        // needs mLoadingLayer and mTitleAtlas from Setup.
        if (LoadingBG != null) {
            SpriteCollection.Remove(ChapterSelect.mLoadingLayer, ChapterSelect.LoadingBG);
        }
        LoadingBG = null;
        if (LoadingBG == null) {
            LoadingBG = new Sprite(ChapterSelect.mTitleAtlas);
            SpriteCollection.PushBack(ChapterSelect.mLoadingLayer, LoadingBG);
        }

        LoadingBG.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BlackSpace);
        LoadingBG.ScreenPosition = new Rect(0, 0, Screen.width, Screen.height);
        LoadingBG.Alpha = 0.85f;
    }

    /// <summary>
    /// Billing callback: success and failure both use selectedSKU from PurchaseChapter rather than
    /// a value from the callback.
    /// </summary>
    private void ProductPurchaseCompletionHandler(bool success, string error)
    {
        if (success == true)
        {
            OnPurchaseCompleted(selectedSKU);
        }
        else
        {
            OnPurchaseFailed(selectedSKU, error);
        }
    }

    /// <summary>
    /// Shows the error in an alert, which also darkens the screen and sets the flags, then at once
    /// clears the overlay and all purchase flags. Clearing isTapped makes chapter taps work again.
    /// </summary>
    private void OnPurchaseFailed(string sku, string error) {
        ChapterSelect.ShowPurchaseDialogue("Transaction Failed", error);
        LoadingBG.Alpha = 0F;
        IsMakingPurchase = false;
        CannotSkipDialogue = false;
        ShowingErrorPanel = false;
        isTapped = false;
    }

    /// <summary>
    /// Reports the purchase, clears the overlay and the flags, then unlocks using selectedSKU; the
    /// sku parameter goes only to the reporting call.
    /// </summary>
    private void OnPurchaseCompleted (string sku) {
        ApmetrixCustom.inApPurchase(1, sku, "Google - Android", 0.99f, "0", "0");
		Fiksu.UploadPurchase(Fiksu.FiksuPurchaseEvent.EVENT2, 0.99d, "USD");
        LoadingBG.Alpha = 0F;
        IsMakingPurchase = false;
        CannotSkipDialogue = false;
        ShowingErrorPanel = false;
        UnlockChapter(selectedSKU);
    }
}
