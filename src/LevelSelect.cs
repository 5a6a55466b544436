/*
 * Builds and runs a paged level-select screen for the current chapter. Setup creates every sprite
 * and text label on a new layer, stores per-level sprites in dictionaries keyed by adjusted level
 * index, and lays them out once through Redraw. After the component starts, CoroutineUpdate polls
 * input at the end of each frame. DoClick turns presses into taps or horizontal drags of the
 * shared TouchX offset, and DoUpdate eases TouchX toward a page and calls Redraw again when it
 * moves. Taps start coroutines that animate a button and then return to chapter select, shift a
 * page, or show the loading overlay and pass the chosen level to CritterEscape.LoadLevel. Setup
 * must run before the first update pass, because that pass reads the static sprites Setup fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LevelSelect : MonoBehaviour 
{
	
	public static Sprite ImgActivePage;
	public static Sprite Background;
	public static Sprite Name;
	public static Sprite ChallengeCountImg;
	public static Sprite CrystalCountImg;
	public static Sprite CritterText;
	public static Sprite EscapeText;
	public static Sprite Loading;
	public static Sprite LoadingBG;
	public static Sprite ArrowLeft;
	public static Sprite ArrowRight;
	public static Sprite ButtonBack = null;
	
	public static TextLabel ChallengeCountText;
	public static TextLabel CrystalCountText;
	public static TextLabel DescriptionText;
	
	/// <summary>
	/// Pointer position, with y measured from the top, where the current press started. A tap
	/// counts only if the same sprite contains both this point and mouseUp.
	/// </summary>
	protected Vector2 mouseDown;
	protected Vector2 mouseUp;
	/// <summary>
	/// Pointer position from the previous DoClick call; each drag step moves TouchX by the change
	/// from it.
	/// </summary>
	protected Vector2 mouseHold;
	/// <summary>
	/// Button state of the previous and current frame. DoClick compares them to find press and
	/// release edges, and DoUpdate copies the current state into the last one after each call.
	/// </summary>
	protected bool mouseDownLastFrame;
	protected bool mouseDownThisFrame;
	
	/// <summary>
	/// Set by GotoLevel. Once true, CoroutineUpdate stops handling input and calls
	/// CritterEscape.LoadLevel instead.
	/// </summary>
	public static bool isLoadingLevel;
	
	/// <summary>
	/// Raw level.Index and adjusted dictionary key of the tapped level, kept in fields because
	/// GotoLevel is started by name without arguments.
	/// </summary>
	protected int lIndex;
	protected int aIndex;
	
	/// <summary>
	/// One-based level number passed to LoadLevel, set to lIndex + 1.
	/// </summary>
	public static int LevelToLoad;
	/// <summary>
	/// Zero-based page numbers kept as floats. lastPage is the highest page, so a single-page
	/// chapter has lastPage 0 and gets no page dots or arrows placed.
	/// </summary>
	public static float activePage;
	public static float lastPage;
	public static ZoneData Zone;
	public static ChapterData Chapter;
	/// <summary>
	/// Horizontal scroll offset in pixels, added to every level sprite's x. Page p rests at -p *
	/// Screen.width, and a drag can overshoot by 0.48 of a width past either end.
	/// </summary>
	public static float TouchX;
	/// <summary>
	/// Sign of the last nonzero drag step: 1 when the finger moved left, toward later pages, and -1
	/// when it moved right. DoUpdate uses it to choose the page to snap to.
	/// </summary>
	public static float TouchXAccel;
	/// <summary>
	/// Snap distance from the previous DoUpdate; Redraw is skipped while it is unchanged and no
	/// drag is in progress.
	/// </summary>
	public static float lastDistance;
	/// <summary>
	/// True only in a frame where DoClick moved TouchX by dragging; it blocks easing and forces a
	/// redraw.
	/// </summary>
	public static bool Holding;
	/// <summary>
	/// Set by GotoLevel so that later releases cannot start a second level load.
	/// </summary>
	protected bool isTapped;
	/// <summary>
	/// Seconds the button has stayed down. Dragging starts after 0.05 s, and a release after 1 s
	/// counts as a tap only if the pointer did not move on the last frame.
	/// </summary>
	public static float HoldCounter;
	
	public static float TimeStarted;
	/// <summary>
	/// True while LeftHit or RightHit is animating; it suspends both dragging and easing.
	/// </summary>
	protected bool Shifting;
	
	/// <summary>
	/// Per-level sprites keyed by GetAdjustedIndex(level.Index + 1). A level is in either the
	/// unlocked or the locked map, and only unlocked levels get badge sprites and a number label.
	/// Bonus levels use at most the Star1 map.
	/// </summary>
	public static Dictionary<int, Sprite> LevelUnlockedSprites;
	public static Dictionary<int, Sprite> LevelLockedSprites;
	public static Dictionary<int, Sprite> LevelStar1Sprites;
	public static Dictionary<int, Sprite> LevelStar2Sprites;
	public static Dictionary<int, Sprite> LevelStar3Sprites;
	public static Dictionary<int, Sprite> LevelPageSprites;
	public static Dictionary<int, TextLabel> LevelTextSprites;
	/// <summary>
	/// Page dots keyed by page number, 0 to lastPage.
	/// </summary>
	public static Dictionary<int, Sprite> InactivePageSprites;
	
	public static LevelSelect Instance;

	/// <summary>
	/// Builds the whole screen on a new layer and returns that layer's id. It replaces all static
	/// sprites and dictionaries, so it must finish before any Redraw or input pass reads them.
	/// </summary>
	public static int Setup()
	{
		int layer = SpriteCollection.AddLayer();
		
		Material backgroundMat = (Material)Resources.Load("GUI/Materials/Backgrounds/mStoreBG");
		Material atlasMat = (Material)Resources.Load("GUI/Materials/Generic/mChapterAtlas");
		// The title atlas depends on CritterEscape.CurrentLanguage, so text graphics and the
		// chapter name come from the material for that language.
		Material titleMat = (Material)Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/mTitleAtlas_" + CritterEscape.CurrentLanguage);
		
		LevelPageSprites = new Dictionary<int, Sprite>();
		LevelUnlockedSprites = new Dictionary<int, Sprite>();
		LevelLockedSprites = new Dictionary<int, Sprite>();
		LevelStar1Sprites = new Dictionary<int, Sprite>();
		LevelStar2Sprites = new Dictionary<int, Sprite>();
		LevelStar3Sprites = new Dictionary<int, Sprite>();
		LevelTextSprites = new Dictionary<int, TextLabel>();
		InactivePageSprites = new Dictionary<int, Sprite>();
		
		Zone = CritterEscape.Zones[CritterEscape.CurrentZone];
		Chapter = Zone.Chapters[CritterEscape.CurrentChapter];
		
		// Twelve levels fit on a page, 4 columns by 3 rows as in Redraw. For example, 30 levels
		// give Ceil(2.5) - 1 = 2, so pages 0 to 2.
		lastPage = Mathf.Ceil(Chapter.Levels.Count/12.0f) - 1;
		
		Background = new Sprite(backgroundMat);
		SpriteCollection.PushBack(layer, Background);
		Background.TexturePosition = new Rect(0,0,1024,1024);
		
		ArrowRight = new Sprite(atlasMat);
		SpriteCollection.PushBack(layer, ArrowRight);
		ArrowRight.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ArrowRight);	
		
		ArrowLeft = new Sprite(atlasMat);
		SpriteCollection.PushBack(layer, ArrowLeft);
		ArrowLeft.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_ArrowLeft);	
		
		
		Name = new Sprite(titleMat);
		SpriteCollection.PushBack(layer, Name);
		Name.TexturePosition = new Rect(Chapter.guiTextRect);
		
		int totalStars = 0;
		// Each level gets a locked or an unlocked tile. Unlocked tiles also get badges and a
		// number label, and blue stars are summed into totalStars for the counter.
		foreach( LevelData level in Chapter.Levels )
		{
			int index = CritterEscape.GetAdjustedIndex(level.Index + 1);
			
			bool unlocked = false;
			// AllLevelsArePlayable unlocks every level. Otherwise a level below index 132 unlocks
			// when its adjusted index is 0 or its saved "A" value is positive, and higher levels
			// unlock by achievement count.
			if( CritterEscape.AllLevelsArePlayable )
				unlocked = true;
					
			if( level.Index < 132 )
			{
				if( index == 0 )
					unlocked = true;
				if( CritterEscape.LevelData.ContainsKey("L"+level.Index) && CritterEscape.LevelData["L"+level.Index]["A"] > 0 )
					unlocked = true;
			}
			else
			{
				int achievementCount = CritterEscape.GetAchievementCount();
				
				// Each index past 131 needs 25 more achievements: index 132 needs 25 and index 133
				// needs 50.
				if( achievementCount >= (level.Index-131)*25 )
					unlocked = true;
			}
			
			
			if( unlocked )
			{
				int i = level.Index+1;
				
				if( level.Index < 132 )
				{
					Sprite unlockSprite = new Sprite(atlasMat);
					SpriteCollection.PushBack(layer, unlockSprite);
					
					unlockSprite.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_LevelSquareButton);
					LevelUnlockedSprites.Add(index, unlockSprite);
					
					// The saved "A" value sets how many of the three small stars are blue. For
					// example, A = 2 gives blue, blue, dark and adds 2 to totalStars. All three
					// star sprites are created either way, so Redraw finds each of them.
					if( CritterEscape.LevelData[ "L" + i ][ "A" ] >= 1 )
					{
						Sprite r1 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r1);
						r1.TexturePosition = new Rect( GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue );
						totalStars++;
						LevelStar1Sprites.Add(index, r1);
					}
					else
					{
						Sprite r1 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r1);
						r1.TexturePosition = new Rect( GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarDark );
						LevelStar1Sprites.Add(index, r1);
					}
					
					
					
					if( CritterEscape.LevelData[ "L" + i ][ "A" ] >= 2 )
					{
						Sprite r2 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r2);
						r2.TexturePosition = new Rect( GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue );
						totalStars++;
						LevelStar2Sprites.Add(index, r2);
					}
					else
					{
						Sprite r2 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r2);
						r2.TexturePosition = new Rect( GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarDark );
						LevelStar2Sprites.Add(index, r2);
					}
					
					
					if( CritterEscape.LevelData[ "L" + i ][ "A" ] >= 3 )
					{
						Sprite r3 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r3);
						r3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue);
						totalStars++;
						LevelStar3Sprites.Add(index, r3);
					}
					else
					{
						Sprite r3 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r3);
						r3.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarDark);
						LevelStar3Sprites.Add(index, r3);
					}
			
				}
				else
				{
					// Levels from index 132 up use a bonus icon and at most one enlarged crystal
					// badge in the Star1 map, shown only when "A" is at least 1. They add nothing
					// to totalStars.
					Sprite unlockSprite = new Sprite(atlasMat);
					SpriteCollection.PushBack(layer, unlockSprite);
					
					unlockSprite.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_BonusLevelIcons);
					LevelUnlockedSprites.Add(index, unlockSprite);
					
					
					if( CritterEscape.LevelData[ "L" + i ][ "A" ] >= 1 )
					{
						Sprite r1 = new Sprite(atlasMat);
						SpriteCollection.PushBack(layer, r1);
						r1.TexturePosition = new Rect( GUIAtlas.ChapterAtlas_GRAPHIC_MediumRedCrystal );
						r1.Scale = 1.25f;
						LevelStar1Sprites.Add(index, r1);
					}
				}
				TextLabel text = new TextLabel( layer, titleMat, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke );
				text.SetText( ""+(index+1) );
				LevelTextSprites.Add(index, text);
			}
			else
			{
				// A locked level gets only the locked tile, with no badges and no number label.
				Sprite lockSprite = new Sprite(atlasMat);
				SpriteCollection.PushBack(layer, lockSprite);
				
				lockSprite.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_LevelLockedSquareButton);
				LevelLockedSprites.Add(index, lockSprite);
				
			}
		}
		
		ChallengeCountImg = new Sprite(atlasMat);
		SpriteCollection.PushBack(layer, ChallengeCountImg);
		ChallengeCountImg.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_MediumBlueStar);
		
		CrystalCountImg = new Sprite(atlasMat);
		SpriteCollection.PushBack(layer, CrystalCountImg);
		CrystalCountImg.TexturePosition = new Rect(GUIAtlas.ChapterAtlas_GRAPHIC_MediumRedCrystal);
		
		CrystalCountText = new TextLabel( layer, titleMat, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke );
		CrystalCountText.Kerning = -2.0F;
		CrystalCountText.SetText( "" + CritterEscape.PlayerCrystals );
		
		DescriptionText = new TextLabel( layer, titleMat, GUIAtlas.TitleAtlas_NUMBERS_Grey );
		
		// Chapter index 5 shows achievement progress instead of stars.
		if( Chapter.Index == 5 )
		{
			// togo counts the achievements left to the next multiple of 25; for example, 37
			// achievements give 25 - 12 = 13.
			int togo = 25 - (CritterEscape.GetAchievementCount() % 25);
			if( togo == 0 )
				togo = 25;
		
			DescriptionText.SetText( togo + "S N" );
			
			ChallengeCountText = new TextLabel( layer, titleMat, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke );
			ChallengeCountText.Kerning = -2.0F;
			ChallengeCountText.SetText( CritterEscape.GetAchievementCount() + "/" + (44*9) );
		}
		else
		{
			ChallengeCountText = new TextLabel( layer, titleMat, GUIAtlas.TitleAtlas_NUMBERS_WhiteStroke );
			ChallengeCountText.Kerning = -2.0F;
			// Other chapters show blue stars earned out of three per level; for example, 10 levels
			// give a total of 30.
			ChallengeCountText.SetText( totalStars + "/" + (Chapter.Levels.Count*3) );
		}
		
		// Page dots and the active-dot sprite exist only when there is more than one page, and
		// Redraw uses them under the same lastPage > 0 check.
		if( lastPage > 0 )
		{
			for( int i = 0; i <= lastPage; ++i )
			{
				Sprite inactiveSprite = new Sprite(titleMat);
				SpriteCollection.PushBack(layer, inactiveSprite);
				inactiveSprite.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_PageDotBlack);
				InactivePageSprites.Add(i, inactiveSprite);
			}
			
			ImgActivePage = new Sprite(titleMat);
			SpriteCollection.PushBack(layer, ImgActivePage);
			ImgActivePage.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_PageDotLight);
		}
		
		ButtonBack = new Sprite(titleMat);
		SpriteCollection.PushBack(layer, ButtonBack);
		ButtonBack.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BackButton);
		
		
		CritterText = new Sprite( titleMat );
		SpriteCollection.PushBack( layer, CritterText );
		CritterText.TexturePosition = new Rect( GUIAtlas.TitleAtlas_TEXT_CritterTitle );
		
		EscapeText = new Sprite( titleMat );
		SpriteCollection.PushBack( layer, EscapeText );
		EscapeText.TexturePosition = new Rect( GUIAtlas.TitleAtlas_TEXT_EscapeTitle );
		
		// The loading overlay and text start invisible; GotoLevel raises their alpha once a level
		// is chosen.
		LoadingBG = new Sprite( titleMat );
		SpriteCollection.PushBack( layer, LoadingBG );
		LoadingBG.TexturePosition = new Rect( GUIAtlas.TitleAtlas_GRAPHIC_BlackSpace );
		LoadingBG.Alpha = 0;
		
		Loading = new Sprite( titleMat );
		SpriteCollection.PushBack( layer, Loading );
		Loading.TexturePosition = new Rect( GUIAtlas.TitleAtlas_TEXT_WhiteStrokedLoading );
		Loading.Alpha = 0;
		
		lastDistance = 0;
		HoldCounter = 0;
		
		isLoadingLevel = false;
		
		LevelToLoad = 1;
		
		// Opens on the page that holds the current level. GetAdjustedIndex() / 12 is integer
		// division, and TouchX is set to that page's resting offset, so no scroll plays at start.
		int sIndex = CritterEscape.GetAdjustedIndex();
		
		activePage = Mathf.Floor( sIndex / 12 );
		if( activePage < 0 )
			activePage = 0;

		TouchX = activePage * -Screen.width;
		
		TimeStarted = Time.time;
		TouchXAccel = 0;
		Holding = false;
		
		
		// Lays everything out once, now that all sprites exist.
		Redraw(Screen.width, Screen.height);
		
		return layer;
	}
	
	public static void ResetPositions()
	{
		CritterEscape.CurrentLevel = 0;
	}
	
	/// <summary>
	/// Places every sprite for the given screen size, using layout units multiplied by
	/// GUIAtlas.AspectMod (ax, ay). Level sprites also get TouchX added after scaling, so the grid
	/// scrolls sideways while the header, counters and buttons stay in place.
	/// </summary>
	public static void Redraw( int screenWidth, int screenHeight )
	{
		float w = screenWidth;
		float h = screenHeight;
		
		float centerX = w * 0.5f;
		float centerY = h * 0.5f;
		
		float ax = GUIAtlas.AspectMod.x;
		float ay = GUIAtlas.AspectMod.y;
		
		float cols = 4;
		float rows = 3;
		
		
		Background.ScreenPosition = new Rect(0, 0, screenWidth, screenHeight);
		
		LoadingBG.ScreenPosition = new Rect(0, 0, screenWidth, screenHeight );
		Loading.ScreenPosition = new Rect(centerX - Loading.TexturePosition.width*GUIAtlas.AspectMod.x*0.5f, centerY - Loading.TexturePosition.height*GUIAtlas.AspectMod.y*0.5f, Loading.TexturePosition.width*GUIAtlas.AspectMod.x, Loading.TexturePosition.height*GUIAtlas.AspectMod.y );
		
		Name.ScreenPosition = new Rect(centerX - Name.TexturePosition.width*GUIAtlas.AspectMod.x*0.5f, centerY - 165*GUIAtlas.AspectY - Name.TexturePosition.height*GUIAtlas.AspectMod.y*0.5f, Name.TexturePosition.width*GUIAtlas.AspectMod.x, Name.TexturePosition.height*GUIAtlas.AspectMod.y);
		
		CrystalCountImg.ScreenPosition = new Rect(w - 30*ax - CrystalCountImg.TexturePosition.width*ax*0.5f, h - 30*ay - CrystalCountImg.TexturePosition.height*ay*0.5f, CrystalCountImg.TexturePosition.width*ax, CrystalCountImg.TexturePosition.height*ay );
		CrystalCountText.SetPosition(new Rect(CrystalCountImg.ScreenPosition.x - (CrystalCountText.TotalWidth+10 )*ax,h - 26*ay - (CrystalCountText.TotalHeight)*ay*0.5f, 0, 0 ) );
		
		ChallengeCountImg.ScreenPosition = new Rect(15*ax, h - 30*ay - ChallengeCountImg.TexturePosition.height*ay*0.5f, ChallengeCountImg.TexturePosition.width*ax, ChallengeCountImg.TexturePosition.height*ay );
		ChallengeCountText.SetPosition(new Rect(70*ax,h - 26*ay - (ChallengeCountText.TotalHeight)*ay*0.5f, 0, 0 ) );
		
		if( Chapter.Index == 5 )
		{
			DescriptionText.SetPosition(new Rect(centerX - (DescriptionText.TotalWidth-10)*0.5f*GUIAtlas.AspectMod.x,h - 65*GUIAtlas.AspectY - DescriptionText.TotalHeight*GUIAtlas.AspectMod.y*0.5f, 0, 0 ) );
		}
		
		ButtonBack.ScreenPosition = new Rect( (65-ButtonBack.TexturePosition.width*0.5f)*ax, 15*ay, ButtonBack.TexturePosition.width*ax, ButtonBack.TexturePosition.height*ay);
		
		CritterText.ScreenPosition = new Rect( centerX-((CritterText.TexturePosition.width*0.8f+6)*ax), 20*ay, CritterText.TexturePosition.width*0.8f*ax, CritterText.TexturePosition.height*0.8f*ay);
		EscapeText.ScreenPosition = new Rect( centerX+6*ax, 26*ay, EscapeText.TexturePosition.width*0.8f*ax, EscapeText.TexturePosition.height*0.8f*ay);
		
		
		foreach( LevelData level in Chapter.Levels )
		{
			Vector2 PositionOfLevel;
			PositionOfLevel = new Vector2();
			
			int adjustedLevelIndex = CritterEscape.GetAdjustedIndex( level.Index + 1 );
			
			float index = adjustedLevelIndex;
			
			
			// 4 horizontal, 3 vertical
			
			
			PositionOfLevel.x = ( screenWidth/ax * Mathf.Floor( ( index /  ( cols*rows)) ) ) + (screenWidth/ax)*0.5F + ( ( index % cols)  * 141.0F )  - 53 - ((cols-1)*0.5F*141);
			PositionOfLevel.y = ( screenHeight/ay * .5F ) + 50 + ( Mathf.Floor(( index % ( cols*rows) ) / cols) - rows*0.5f)*112f;
			
			// A key is in only one of the unlocked or locked maps, and badge and label sprites
			// exist only for unlocked levels, hence the ContainsKey checks.
			if( LevelUnlockedSprites.ContainsKey(adjustedLevelIndex) )
				LevelUnlockedSprites[adjustedLevelIndex].ScreenPosition = new Rect( TouchX + ( PositionOfLevel.x ) *ax, ( PositionOfLevel.y ) * ay, 106*ax, 105*ay);
			
			if( LevelLockedSprites.ContainsKey(adjustedLevelIndex) )
				LevelLockedSprites[adjustedLevelIndex].ScreenPosition = new Rect( TouchX + ( PositionOfLevel.x )*ax , ( PositionOfLevel.y ) * ay, 106*ax, 105*ay);
			
			if( level.Index < 132 )
			{
				if( LevelStar1Sprites.ContainsKey(adjustedLevelIndex) )
					LevelStar1Sprites[adjustedLevelIndex].ScreenPosition = new Rect(TouchX + ( PositionOfLevel.x + 29 - GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.width*0.5f)*ax , (PositionOfLevel.y + 61)*ay, 21*ax, 20*ay);
				
				if( LevelStar2Sprites.ContainsKey(adjustedLevelIndex) )
					LevelStar2Sprites[adjustedLevelIndex].ScreenPosition = new Rect(TouchX + ( PositionOfLevel.x + 51 - GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.width*0.5f)*ax , (PositionOfLevel.y + 61)*ay, 21*ax, 20*ay);
				
				if( LevelStar3Sprites.ContainsKey(adjustedLevelIndex) )
					LevelStar3Sprites[adjustedLevelIndex].ScreenPosition = new Rect(TouchX + ( PositionOfLevel.x + 73 - GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.width*0.5f)*ax , (PositionOfLevel.y + 61)*ay, 21*ax, 20*ay);
				
				if( LevelTextSprites.ContainsKey(adjustedLevelIndex) )
					LevelTextSprites[adjustedLevelIndex].SetPosition(new Rect(TouchX + ( PositionOfLevel.x + 48 - LevelTextSprites[adjustedLevelIndex].TotalWidth*0.5f+4)*ax , (PositionOfLevel.y + 10 )*ay, 0, 0));
			}
			else
			{
			
				// A bonus tile places its single crystal near the bottom centre and sets its
				// number label lower than on normal tiles.
				if( LevelStar1Sprites.ContainsKey(adjustedLevelIndex) )
					LevelStar1Sprites[adjustedLevelIndex].ScreenPosition = new Rect(TouchX + ( PositionOfLevel.x + 55 - GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.width*0.5f)*ax , (PositionOfLevel.y + 97 - GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.height*0.5f)*ay, GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.width*GUIAtlas.AspectMod.x, GUIAtlas.ChapterAtlas_GRAPHIC_SmallStarBlue.height*GUIAtlas.AspectMod.y );
				
				if( LevelTextSprites.ContainsKey(adjustedLevelIndex) )
					LevelTextSprites[adjustedLevelIndex].SetPosition(new Rect(TouchX + ( PositionOfLevel.x + 48 - LevelTextSprites[adjustedLevelIndex].TotalWidth*0.5f+4)*ax , (PositionOfLevel.y + 33 )*ay, 0, 0));
				
			}
		}
		
		if( lastPage > 0 )
		{
			// No page dots are placed for chapter index 5.
			if( CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter].Index != 5 )
			{
				for( int i = 0; i <= lastPage; ++i )
				{
					// Dots are spaced 40 units, scaled by ax, and centred on the screen, and the
					// active dot covers one of them, moving 40 units right per page. For example,
					// with lastPage 2 the dots sit at centerX + 40, centerX and centerX - 40,
					// before the 12-unit half-width shift. Page 0 puts the active dot on the
					// leftmost one.
					InactivePageSprites[i].ScreenPosition = new Rect( centerX-(i-lastPage*0.5f)*40*GUIAtlas.AspectMod.x - 12*GUIAtlas.AspectMod.x, centerY + 220*GUIAtlas.AspectY, 24*GUIAtlas.AspectMod.x, 24*GUIAtlas.AspectMod.y);
				}
				ImgActivePage.ScreenPosition = new Rect( centerX -(lastPage*0.5f-activePage)*40*GUIAtlas.AspectMod.x - 12*GUIAtlas.AspectMod.x, centerY + 220*GUIAtlas.AspectY, 24*GUIAtlas.AspectMod.x, 26*GUIAtlas.AspectMod.y);
			}
			
			// An arrow is shown only when there is a page in its direction. A zero-size rect hides
			// it, and Rect.Contains never matches a zero-size rect, so DoClick ignores a hidden
			// arrow.
			if( activePage > 0 )
			{
				ArrowLeft.ScreenPosition = new Rect( 40*GUIAtlas.AspectMod.x, centerY + 25*GUIAtlas.AspectY, ArrowLeft.TexturePosition.width*GUIAtlas.AspectMod.x, ArrowLeft.TexturePosition.height*GUIAtlas.AspectMod.y);
			}
			else
			{
				ArrowLeft.ScreenPosition = new Rect( 0, 0, 0, 0);
			}
			
			if( activePage < lastPage )
			{
				ArrowRight.ScreenPosition = new Rect( w-80*GUIAtlas.AspectMod.x, centerY + 25*GUIAtlas.AspectY, ArrowRight.TexturePosition.width*GUIAtlas.AspectMod.x, ArrowRight.TexturePosition.height*GUIAtlas.AspectMod.y);
			}
			else
			{
				ArrowRight.ScreenPosition = new Rect( 0, 0, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Destroys the running LevelSelect component, which also stops the coroutines started on it.
	/// </summary>
	public static void Close()
	{
		if( Instance != null )
			Destroy(Instance);
	}
	
	/// <summary>
	/// Registers this component as Instance for Close, then starts the per-frame input loop and the
	/// arrow pulse loop.
	/// </summary>
	void Start ()
	{
		Instance = this;
		StartCoroutine( CoroutineUpdate() );
		StartCoroutine( ArrowBounceLoop() );
	}
	
	/// <summary>
	/// Runs once per frame after rendering. While a level is loading, it calls LoadLevel on each
	/// pass instead of handling input.
	/// </summary>
	IEnumerator CoroutineUpdate()
	{
		while( true )
		{
			yield return new WaitForEndOfFrame();
			if( isLoadingLevel )
			{
				CritterEscape.LoadLevel(LevelToLoad);
			}
			else
				DoUpdate();
		}
	
	}
	
	/// <summary>
	/// Handles one frame of input and scrolling. Escape returns to chapter select, DoClick may drag
	/// TouchX, and otherwise TouchX eases toward a page edge chosen from the drag direction.
	/// </summary>
	void DoUpdate()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			CritterEscape.DisplayMenu("ChapterSelect");
			return;
		}
		
		// The Menu key ends the pass early, skipping input and scrolling for that frame.
		if( Input.GetKeyDown( KeyCode.Menu ) )
		{
			return;
		}
		
		float w = Screen.width;
		
		// Cleared before DoClick, which sets it again only if this frame drags.
		Holding = false;
		
		mouseDownThisFrame = Input.GetKey (KeyCode.Mouse0);
		DoClick();
		mouseDownLastFrame = mouseDownThisFrame;
		
		// Offset into the current page in pixels. For example, w = 1000 and TouchX = -1300 give
		// 300, which alone eases TouchX back toward -1000. C# % keeps the sign, so an overshoot
		// past page 0 such as TouchX = 300 gives -300 and eases back to 0.
		float distance = (-TouchX) % w;
		
		// After a leftward drag more than 20% into the next page, and not past the last page, the
		// target flips: 300 becomes -700, so TouchX eases on toward -2000.
		if( distance > w*0.2f && TouchXAccel>0 && TouchX > lastPage*-w)
		{
			distance = (w-distance)*-1;
		}
		// After a rightward drag that has left the next page by less than 20%, the target flips
		// too: TouchX = -1900 gives 900, which becomes -100, so TouchX returns to -2000.
		if (distance > w*0.8f && TouchXAccel<0)
		{
			distance = (w-distance)*-1;
		}
		
		activePage = Mathf.Round(Mathf.Abs(TouchX)/w);
		if( !Holding && !Shifting )
		{
			// Moves five times the remaining distance per second, so the approach slows near the
			// target; under one pixel away it snaps to the exact multiple of w.
			TouchX += distance * Time.deltaTime * 5.0F;
			
			
			if( Mathf.Abs(distance) < 1.0F )
			{	
				TouchX = Mathf.Round(TouchX/w) * w;
				
			}
		}
		// Redraws only when something moved, so layout is not redone on every frame.
		if( Holding || distance != lastDistance )
			Redraw(Screen.width, Screen.height);
		lastDistance = distance;
		
	}
	
	/// <summary>
	/// Turns the left button's press and release edges into taps on level tiles, the back button
	/// and the arrows, and turns a held button into a drag of TouchX. It expects one call per frame
	/// with mouseDownThisFrame and mouseDownLastFrame already set, as DoUpdate does.
	/// </summary>
	public void DoClick()
	{
		float mx = Input.mousePosition.x;
		// Input.mousePosition has its origin at the bottom left, so y is flipped to match the
		// top-down rects that Redraw assigns.
		float my = Screen.height - Input.mousePosition.y;
		if( !mouseDownLastFrame && mouseDownThisFrame )
		{
			mouseHold = new Vector2(mx, my);
			mouseDown = new Vector2(mx, my);
		}
		
		if( mouseDownLastFrame && !mouseDownThisFrame )
		{
			mouseUp = new Vector2(mx, my);
			
			if( !isLoadingLevel && !isTapped )
			{
				// A release counts as a level tap if the pointer did not move since the last frame
				// or the press lasted under a second. HoldCounter still holds the press time here
				// because it is reset only further down.
				if( mx == mouseHold.x || HoldCounter < 1 )
				{
					
					foreach( LevelData level in Chapter.Levels )
					{
						int index = CritterEscape.GetAdjustedIndex(level.Index + 1);
						// The tile must contain both the press point and the release point, so a
						// drag from one tile to another opens neither. Locked tiles are not in
						// this map and never respond.
						if( LevelUnlockedSprites.ContainsKey(index) )
						{
							if( LevelUnlockedSprites[index].ScreenPosition.Contains(mouseDown) )
							{
								if( LevelUnlockedSprites[index].ScreenPosition.Contains(mouseUp) ) 
								{
									Debug.Log("level.Index: "+level.Index);
									lIndex = level.Index;
									aIndex = index;
									StartCoroutine("GotoLevel");
								}
							}
						}
					}
				}
			}
			
			// The back button and arrows are checked even while loading, using the same
			// press-and-release rule.
			if( ButtonBack.ScreenPosition.Contains(mouseDown) )
			{
				if( ButtonBack.ScreenPosition.Contains(mouseUp) )
				{
					StartCoroutine("BackHit");
				}
				
			}
			if( ArrowLeft.ScreenPosition.Contains(mouseDown) )
			{
				if( ArrowLeft.ScreenPosition.Contains(mouseUp) )
				{
					StartCoroutine("LeftHit");
				}
			}
			if( ArrowRight.ScreenPosition.Contains(mouseDown) )
			{
				if( ArrowRight.ScreenPosition.Contains(mouseUp) )
				{
					StartCoroutine("RightHit");
				}
			}
			
		}
		
		// While the button is held, dragging starts only after 0.05 s, so quick taps don't nudge
		// the page.
		if( mouseDownLastFrame && mouseDownThisFrame && !Shifting )
		{
			
			if( HoldCounter > 0.05F )
			{
				float w = Screen.width;
				
				float amt = mouseHold.x - mx;
						
				// TouchX follows the pointer's change since the last frame, clamped to 0.48 of a
				// width beyond either end. For example, lastPage 2 and w 1000 give a range of
				// -2480 to 480.
				TouchX -= amt;
				if( TouchX > w*0.48f )
				{
					TouchX = w*0.48f;
				}
				if( TouchX < (lastPage+1-0.52F)*w*-1 )
				{
					TouchX = (lastPage+1-0.52F)*w*-1;
				}
				
				// A frame with no movement keeps the previous direction.
				if( amt > 0 )
					TouchXAccel = 1;
				else if( amt < 0 )
					TouchXAccel = -1;
				
				Holding = true;
			}
			HoldCounter += Time.deltaTime;
		}
		else
		{
			// When the button is released, or a page shift is running, the hold time resets and
			// dragging stops.
			HoldCounter = 0;
			Holding = false;
		}
		
		// Saved every frame, so the next drag step and the no-movement tap check compare against
		// this frame.
		mouseHold = new Vector2(mx, my);
	}
	
	/// <summary>
	/// Scrolls one page toward page 0. Speed starts at 800 px/s and grows 5% per frame, and the
	/// shift stops after 95% of a screen width, leaving DoUpdate's easing to settle on the page.
	/// </summary>
	IEnumerator LeftHit()
	{
		Debug.Log("Shifting Left");
		Shifting = true;
		
		float Total = 0;
		float spd = 800;
		
		float w2 = Screen.width * 0.95F;
		
		while( Shifting )
		{
			spd *= 1.05f;
			
			float amt = Time.deltaTime*spd;
			TouchX += amt;
			Total += amt;
			
			if( Total > w2 )
				Shifting = false;
			yield return null;
		}
		
		Debug.Log("Shift Left Complete");
	}
	
	/// <summary>
	/// Works like LeftHit but toward later pages, running for a full screen width before the easing
	/// in DoUpdate takes over.
	/// </summary>
	IEnumerator RightHit()
	{
		Debug.Log("Shifting Right");
		Shifting = true;
		
		float Total = 0;
		float spd = 800;
		
		float w2 = Screen.width;
		
		while( Shifting )
		{
			spd *= 1.05f;
			
			float amt = Time.deltaTime*spd;
			TouchX -= amt;
			Total += amt;
			
			if( Total > w2 )
				Shifting = false;
			yield return null;
		}
		
		Debug.Log("Shift Right Complete");
	}
		
	/// <summary>
	/// Pulses the back button and plays the click, then waits 0.4 s so the animation shows before
	/// switching to the chapter menu.
	/// </summary>
	IEnumerator BackHit()
	{
		SelrolinGUIInterpolation.InterpolateGUI( ButtonBack, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
		yield return new WaitForSeconds(0.4f);
		
		CritterEscape.DisplayMenu("ChapterSelect");
	}
	
	/// <summary>
	/// Pulses the tapped tile and its badges, plays the click and waits 0.4 s. It then shows the
	/// dimmed loading overlay and sets isLoadingLevel and LevelToLoad with no yield between them,
	/// so CoroutineUpdate sees both at the next end of frame.
	/// </summary>
	IEnumerator GotoLevel()
	{
		isTapped = true;
		if( LevelUnlockedSprites.ContainsKey(aIndex) )
			SelrolinGUIInterpolation.InterpolateGUI( LevelUnlockedSprites[aIndex], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		if( LevelLockedSprites.ContainsKey(aIndex) )
			SelrolinGUIInterpolation.InterpolateGUI( LevelLockedSprites[aIndex], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		// The Star1 sprite is pulsed only for levels below index 132.
		if( lIndex < 132 && LevelStar1Sprites.ContainsKey(aIndex) )
			SelrolinGUIInterpolation.InterpolateGUI( LevelStar1Sprites[aIndex], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		if( LevelStar2Sprites.ContainsKey(aIndex) )
			SelrolinGUIInterpolation.InterpolateGUI( LevelStar2Sprites[aIndex], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		if( LevelStar3Sprites.ContainsKey(aIndex) )
			SelrolinGUIInterpolation.InterpolateGUI( LevelStar3Sprites[aIndex], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1,0,0), new Vector3(1,0,0), 2.0f );
		
		CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
		yield return new WaitForSeconds(0.4f);
		
		
		LoadingBG.Alpha = 0.85f;
		Loading.Alpha = 1;
		
		isLoadingLevel = true;
		
		LevelToLoad = lIndex+1;
	}
	
	/// <summary>
	/// Pulses the right arrow and then the left, half a second apart, in an endless loop, so each
	/// arrow pulses once a second.
	/// </summary>
	IEnumerator ArrowBounceLoop()
	{
		while( true )
		{
			yield return new WaitForSeconds(0.5f);
			SelrolinGUIInterpolation.InterpolateGUI( ArrowRight, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, new Vector3(1,0,0), new Vector3(1,0,0), 1.0f );
			yield return new WaitForSeconds(0.5f);
			SelrolinGUIInterpolation.InterpolateGUI( ArrowLeft, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, new Vector3(1,0,0), new Vector3(1,0,0), 1.0f );
		}
	}
}
