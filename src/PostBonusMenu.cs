/*
 * Builds and runs the results screen shown after a bonus level. The static Setup creates every
 * sprite and label on a new sprite layer, picks a heading and intro prefab from the bonus tally,
 * and calls Redraw to place them. The component's Start then runs a per-frame coroutine. That
 * coroutine plays a timed intro sequence, turns mouse presses and swipes into button actions or
 * spins of the intro object, and, once a click coroutine raises a loading flag, makes the matching
 * scene change. The statics filled by Setup must exist before Redraw, HandleIntroAnimations or any
 * click handler runs, because all of them read those statics directly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PostBonusMenu : MonoBehaviour
{
	/// <summary>
	/// Shared sprites are static so Setup and Redraw can build and place them without an instance.
	/// The component reads the same objects later; they stay null until Setup runs.
	/// </summary>
	public static Sprite BGTopStretch = null;
	public static Sprite BGBottomStretch = null;
	public static Sprite BGTop = null;
	public static Sprite BGBottom = null;
	public static Sprite ReloadLevel = null;
	public static Sprite Continue = null;
	public static Sprite MainMenu = null;
	public static Sprite Phrase = null;
	public static Sprite CrystalImage = null;
	public static Sprite Loading = null;
	public static Sprite LoadingBG = null;
	public static Sprite PanelCoverBL = null;
	public static Sprite PanelCoverBC = null;
	public static Sprite PanelCoverBR = null;
	public static Sprite PanelCoverBD = null;
	public static Sprite PanelCoverLD = null;
	public static Sprite Illustration = null;
	
	/// <summary>
	/// The panel and the intro object come from Setup. IntroScript is used by every click handler
	/// and swipe, so Setup must have found it first.
	/// </summary>
	public static GUIPanel MainPanel = null;
	public static GameObject	Intro = null;
	public static PostLevel_BaseScript IntroScript = null;
	
	/// <summary>
	/// One-shot flags for HandleIntroAnimations. Each one is set the first time its time threshold
	/// passes, so that step is started only once.
	/// </summary>
	protected bool a1 = false;
	protected bool a2 = false;
	protected bool a3 = false;
	protected bool a4 = false;
	protected bool a5 = false;
	protected bool a6 = false;
	protected bool a7 = false;
	protected bool a8 = false;
	protected bool a9 = false;
	protected bool a10 = false;
	protected bool a11 = false;
	protected bool a12 = false;
	
	/// <summary>
	/// Keeps CoroutineUpdate looping. It is cleared once a loading flag is acted on, so the scene
	/// change call is made only once.
	/// </summary>
	private bool needsUpdating = true;
	/// <summary>
	/// Press and release positions in top-left screen space. A button fires only when both fall
	/// inside its rectangle, and their x distance decides a swipe.
	/// </summary>
	protected Vector2 mouseDown = Vector2.zero;
	protected Vector2 mouseUp = Vector2.zero;
	protected bool mouseDownLastFrame = false;
	protected bool mouseDownThisFrame = false;
	
	/// <summary>
	/// Set by the first click coroutine. DoUpdate then stops reading input, so a second button
	/// cannot start during the 3-second exit.
	/// </summary>
	protected bool ClickReceived = false;
	
	public static TextLabel LevelText = null;
	public static TextLabel CrystalText = null;
	
	/// <summary>
	/// Turned on by HandleIntroAnimations 3 seconds into the intro. Input is ignored until then.
	/// </summary>
	protected bool isReadyToReceiveClicks = false;
	/// <summary>
	/// Raised by the click coroutines and read by CoroutineUpdate. If more than one were set, main
	/// wins over next level, and next level wins over reload.
	/// </summary>
	protected bool isLoadingMain = false;
	protected bool isLoadingNextLevel = false;
	protected bool isLoadingSameLevel = false;
	protected bool NeedsInterstitialAd = false;
	
	public static Sprite CrystalCountImg = null;
	public static TextLabel CrystalCountText = null;
	/// <summary>
	/// Value shown by the animated tally counter. It counts up from 0 to
	/// CritterEscape.BonusTacosCollected.
	/// </summary>
	protected int CrystalCount = 0;
	
	public static PostBonusMenu Instance;
	
	protected float startTime = 0f;
	
	/// <summary>
	/// Layer created in Setup. SetupLoadingScreen adds its overlay sprites to this same layer
	/// later.
	/// </summary>
	public static int mLoadingLayer;	
	
	//Materials
	private static Material mLoadingTextAtlas;
	private static Material mLoadingGraphicsAtlas;
	
	/// <summary>
	/// Builds the whole screen and returns the new layer index. Each sprite is pushed onto the
	/// layer before its TexturePosition is set. Redraw runs last, because it sizes sprites from
	/// their texture rects.
	/// </summary>
	public static int Setup()
	{
		int layer = SpriteCollection.AddLayer();
		mLoadingLayer = layer;

		// The text atlas path depends on the current language, while the graphics atlas is shared.
		mLoadingTextAtlas = Resources.Load("GUI/Materials/"+CritterEscape.CurrentLanguage+"/mLoadingTextAtlas_"+CritterEscape.CurrentLanguage) as Material;
		mLoadingGraphicsAtlas = Resources.Load("GUI/Materials/Generic/mLoadingGraphicsAtlas") as Material;
		
		// Both stretch strips use the FrameCenter texture; Redraw gives them their own heights of
		// 40 and 30 scaled pixels.
		BGBottomStretch = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(layer,BGBottomStretch);
		BGBottomStretch.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameCenter);
		
		BGTopStretch = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(layer,BGTopStretch);
		BGTopStretch.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameCenter);
		
		BGBottom = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(layer,BGBottom);
		BGBottom.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameBottom);
		
		BGTop = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(layer,BGTop);
		BGTop.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop);
		
		// GetAdjustedIndex is shown to the player one-based below. An index of 0 reads "B - 1".
		int index = CritterEscape.GetAdjustedIndex();
		
		// The panel starts fully transparent. HandleIntroAnimations fades it in at 0.3 seconds.
		MainPanel = new GUIPanel(layer,mLoadingGraphicsAtlas,GUIAtlas.LoadingGraphicsAtlas_9SLICE_Standard);
		MainPanel.SetSize(new Vector2(330f*GUIAtlas.AspectMod.x,360f*GUIAtlas.AspectMod.y));
		MainPanel.SetAlpha(0f);
		
		// The dark 9-slice pieces start invisible and fade only to alpha 0.3. They tint areas of
		// the panel rather than hide it.
		PanelCoverBL = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,PanelCoverBL);
		PanelCoverBL.TexturePosition = GUIAtlas.LoadingGraphicsAtlas_9SLICE_Dark["BL"];
		PanelCoverBL.Alpha = 0f;
		
		PanelCoverBC = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,PanelCoverBC);
		PanelCoverBC.TexturePosition = GUIAtlas.LoadingGraphicsAtlas_9SLICE_Dark["BC"];
		PanelCoverBC.Alpha = 0f;
		
		PanelCoverBR = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,PanelCoverBR);
		PanelCoverBR.TexturePosition = GUIAtlas.LoadingGraphicsAtlas_9SLICE_Dark["BR"];
		PanelCoverBR.Alpha = 0f;
		
		PanelCoverBD = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,PanelCoverBD);
		PanelCoverBD.TexturePosition = GUIAtlas.LoadingGraphicsAtlas_9SLICE_Dark["CC"];
		PanelCoverBD.Alpha = 0f;
		
		PanelCoverLD = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,PanelCoverLD);
		PanelCoverLD.TexturePosition = GUIAtlas.LoadingGraphicsAtlas_9SLICE_Dark["CC"];
		PanelCoverLD.Alpha = 0f;
		
		// Scale 0 hides the heading until it is animated in at 1.8 seconds. The "Good" texture is
		// the default, and the branch below may replace it.
		Phrase = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(layer,Phrase);
		Phrase.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_TEXT_OrangeHeadingGood);
		Phrase.Scale = 0;
		
		// Picks the heading and intro prefab from the tally. With 30 total: 30 collected gives
		// Excellent, 21 to 29 give Great (more than total-10), and 20 or fewer give Good. The
		// texture is set here, before Redraw, so Redraw centres the chosen heading.
		if(CritterEscape.BonusTacosCollected == CritterEscape.BonusTacosTotal)
		{
			Phrase.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_TEXT_OrangeHeadingExcellent);
			Intro = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Intros/PostLevel_Excellent"));
		}
		else if(CritterEscape.BonusTacosCollected > CritterEscape.BonusTacosTotal-10)
		{
			Phrase.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_TEXT_OrangeHeadingGreat);
			Intro = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Intros/PostLevel_Great"));
		}
		else
		{
			Intro = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Intros/PostLevel_Good"));
		}
		
		// The prefab must carry a PostLevel_BaseScript. DoClick and all three click coroutines
		// call it without a null check.
		IntroScript = Intro.GetComponent<PostLevel_BaseScript>();
		IntroScript.PlayIntro();
		Debug.Log("Completed hard activity");
		CritterEscape.CompleteCarnivalActivity("CRITTER_ESCAPE_ACTIVITY_THREE");
		LevelText = new TextLabel(layer,mLoadingTextAtlas,GUIAtlas.LoadingTextAtlas_NUMBERS_YellowLevelNumber);
		LevelText.SetText( "B - "+(index+1));
		LevelText.SetAlpha(0);
		
		CrystalImage = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,CrystalImage);
		CrystalImage.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_TallyCrystal);
		CrystalImage.Scale = 0;
		
		// CrystalText gets no text here. UpdateCrystalText fills and re-centres it once the tally
		// starts.
		CrystalText = new TextLabel(layer,mLoadingTextAtlas,GUIAtlas.LoadingTextAtlas_NUMBERS_WhiteStroked);
		
		Illustration = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,Illustration);
		Illustration.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_BonusTallyIllustration);
		Illustration.Scale = 0.9f;
		Illustration.Alpha = 0;
		
		// The corner crystal count shows PlayerCrystals as it was at setup; nothing in this class
		// updates it afterwards.
		CrystalCountImg = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,CrystalCountImg);
		CrystalCountImg.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_TallyCrystal);
		
		CrystalCountText = new TextLabel(layer,mLoadingTextAtlas,GUIAtlas.LoadingTextAtlas_NUMBERS_WhiteStroked);
		CrystalCountText.Kerning = -2;
		CrystalCountText.SetText(""+CritterEscape.PlayerCrystals);
		
		// The three buttons start at scale 0 and pop in at 1.0, 1.1 and 1.2 seconds.
		ReloadLevel = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,ReloadLevel);
		ReloadLevel.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_StartOverButton);
		ReloadLevel.Scale = 0;
		
		Continue = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,Continue);
		Continue.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_ContinueButton);
		Continue.Scale = 0;
		
		MainMenu = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(layer,MainMenu);
		MainMenu.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_MenuButton);
		MainMenu.Scale = 0;
		
		// Written once per Setup call. It uses game time, while the intro timeline uses real time.
		TimeTallyStarted = Time.time;
		
		Redraw(Screen.width,Screen.height);
		return layer;
	}
	
	/// <summary>
	/// Places every element for the given screen size. Offsets are in sheet pixels multiplied by
	/// GUIAtlas.AspectMod. The panel centre is (w/2 + 165·ax, h/2 − 10·ay), so most panel items are
	/// measured from that point.
	/// </summary>
	public static void Redraw (int screenWidth, int screenHeight)
	{
		float w=screenWidth;
		float h=screenHeight;
		float w2 = w*0.5f;
		float h2 = h*0.5f;
	
		float xSheetMod = GUIAtlas.AspectMod.x;
		float ySheetMod = GUIAtlas.AspectMod.y;
		
		float xPanelOffset = 165f*GUIAtlas.AspectMod.x;
		float yPanelOffset = 10f*GUIAtlas.AspectMod.y;
		
		// The top frame pieces start above the screen. BGTop sits at −H·ay, and the stretch sits a
		// further 40·ay above it, where H is the FrameTop height. The +(H+40)·ay slide in
		// HandleIntroAnimations ends with the stretch at y=0 and BGTop just below it at 40·ay.
		BGTopStretch.ScreenPosition = new Rect(	0,
												(40+GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop.height)*-GUIAtlas.AspectMod.y,
												w,
												40*GUIAtlas.AspectMod.y
											);
		
		// Mirror of the top: BGBottom starts at y=h and the stretch just below it. A −(B+30)·ay
		// slide ends with the stretch at h−30·ay and BGBottom directly above it, where B is the
		// FrameBottom height.
		BGBottomStretch.ScreenPosition = new Rect(	0,
												h+GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameBottom.height*GUIAtlas.AspectMod.y,
												w,
												30*GUIAtlas.AspectMod.y
											);
		
		
		BGTop.ScreenPosition = new Rect( 	0,
											GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop.height*-GUIAtlas.AspectMod.y,
											w,
											GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop.height*GUIAtlas.AspectMod.y
										);
		
		BGBottom.ScreenPosition = new Rect( 0,
											h,
											w,
											GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameBottom.height*GUIAtlas.AspectMod.y
										);
		
		// MainPanel is positioned by its centre, and the cover rectangles below use the same
		// centre.
		MainPanel.SetPosition( new Vector2(w2+xPanelOffset, h2-yPanelOffset) );
		
		// The bottom cover row spans from −(w+106) to +(w+106) scaled pixels around the panel
		// centre, where w is the corner width. BL sits on the left, BC fills the 212-pixel middle,
		// and BR sits on the right, all 116·ay below the centre.
		PanelCoverBR.ScreenPosition = new Rect(	w2+xPanelOffset+(106f*xSheetMod),
												h2-yPanelOffset+(116f*ySheetMod),
												PanelCoverBR.TexturePosition.width*xSheetMod,
												PanelCoverBR.TexturePosition.height*ySheetMod
											);
		
		PanelCoverBL.ScreenPosition = new Rect(	w2+xPanelOffset-((PanelCoverBL.TexturePosition.width+106f)*xSheetMod),
												h2-yPanelOffset+(116f*ySheetMod),
												PanelCoverBL.TexturePosition.width*xSheetMod,
												PanelCoverBL.TexturePosition.height*ySheetMod
											);
		
		PanelCoverBC.ScreenPosition = new Rect(	w2+xPanelOffset-(106f*xSheetMod),
												h2-yPanelOffset+(116f*ySheetMod),
												212f*xSheetMod,
												PanelCoverBL.TexturePosition.height*ySheetMod
											);
		
		PanelCoverBD.ScreenPosition = new Rect(	w2+xPanelOffset-((PanelCoverBL.TexturePosition.width+102f)*xSheetMod),
												h2-yPanelOffset-(38f*ySheetMod),
												(208f+(PanelCoverBL.TexturePosition.width*2f))*xSheetMod,
												154f*ySheetMod
											);
		
		PanelCoverLD.ScreenPosition = new Rect(	w2+xPanelOffset-((PanelCoverBL.TexturePosition.width+102f)*xSheetMod),
												h2-yPanelOffset-(50f*ySheetMod),
												(208f+(PanelCoverBL.TexturePosition.width*2f))*xSheetMod,
												5f*ySheetMod
											);
	
		// The text is centred horizontally on the panel's x (w/2 + 165·ax). Its y is measured from
		// the top edge (50·ay) rather than from the screen centre.
		LevelText.SetPosition( new Rect(	w2-((LevelText.TotalWidth*0.5f)-165f)*GUIAtlas.AspectMod.x,
											((LevelText.TotalHeight*-0.5f)+50)*GUIAtlas.AspectMod.y,
											0,
											0
										));
	
		CrystalText.SetPosition( new Rect(	w2-((CrystalText.TotalWidth*0.5f)-210)*GUIAtlas.AspectMod.x,
											h2-(130)*GUIAtlas.AspectMod.y,
											0,
											0
										));
		
		CrystalImage.ScreenPosition = new Rect(	w2+35*xSheetMod,
		                                       	h2-140*ySheetMod,
												CrystalImage.TexturePosition.width*xSheetMod,
												CrystalImage.TexturePosition.height*ySheetMod
											  );
		
		Illustration.ScreenPosition = new Rect(	w2+xPanelOffset-(140f*xSheetMod),
												h2-yPanelOffset-(45f*ySheetMod),
												Illustration.TexturePosition.width*xSheetMod,
												Illustration.TexturePosition.height*ySheetMod
											);
		
		// Button centres sit 170·ay below the screen centre, at x offsets of +30 (menu), +170
		// (reload) and +310 (continue). DoClick hit-tests against these same rectangles.
		MainMenu.ScreenPosition = new Rect(		w2+((MainMenu.TexturePosition.width*-0.5f)+30f)*GUIAtlas.AspectMod.x,
												h2+((MainMenu.TexturePosition.height*-0.5f)+170f)*GUIAtlas.AspectMod.y,
												MainMenu.TexturePosition.width*GUIAtlas.AspectMod.x,
												MainMenu.TexturePosition.height*GUIAtlas.AspectMod.y
											);
	
		ReloadLevel.ScreenPosition = new Rect(	w2+((ReloadLevel.TexturePosition.width*-0.5f)+170f)*GUIAtlas.AspectMod.x,
												h2+((ReloadLevel.TexturePosition.height*-0.5f)+170f)*GUIAtlas.AspectMod.y,
												ReloadLevel.TexturePosition.width*GUIAtlas.AspectMod.x,
												ReloadLevel.TexturePosition.height*GUIAtlas.AspectMod.y
											);
		
		Continue.ScreenPosition = new Rect(		w2+((Continue.TexturePosition.width*-0.5f)+310f)*GUIAtlas.AspectMod.x,
												h2+((Continue.TexturePosition.height*-0.5f)+170f)*GUIAtlas.AspectMod.y,
												Continue.TexturePosition.width*GUIAtlas.AspectMod.x,
												Continue.TexturePosition.height*GUIAtlas.AspectMod.y
											);
		
		// The heading is centred on the panel's x and 195·ay above the screen centre.
		Phrase.ScreenPosition = new Rect(	w2-((Phrase.TexturePosition.width*0.5f)-165f)*GUIAtlas.AspectMod.x,
											h2+((Phrase.TexturePosition.height*-0.5f)-195f)*GUIAtlas.AspectMod.y,
											Phrase.TexturePosition.width*GUIAtlas.AspectMod.x,
											Phrase.TexturePosition.height*GUIAtlas.AspectMod.y
										);
		
		// The corner crystal count is anchored to the bottom-left of the screen, about 44·ay above
		// the bottom edge.
		CrystalCountImg.ScreenPosition = new Rect(	25f*GUIAtlas.AspectMod.x*0.5f,
													h-44f*GUIAtlas.AspectMod.y-CrystalCountImg.TexturePosition.height*GUIAtlas.AspectMod.y*0.5f,
													CrystalCountImg.TexturePosition.width*GUIAtlas.AspectMod.x,
													CrystalCountImg.TexturePosition.height*GUIAtlas.AspectMod.y
												);
		
		CrystalCountText.SetPosition( new Rect(		95f*GUIAtlas.AspectMod.x,
													h-40f*GUIAtlas.AspectMod.y-CrystalCountText.TotalHeight*GUIAtlas.AspectMod.y*0.5f,
													0,
													0
												));
	}
	
	/// <summary>
	/// Destroys the registered component if there is one; the static sprites and layer are left as
	/// they are.
	/// </summary>
	public static void Close()
	{
		if(Instance!=null)
		{
			Destroy(Instance);
		}
	}
	
	/// <summary>
	/// Registers this component as Instance and resets input and tally state before the update loop
	/// starts.
	/// </summary>
	void Start()
	{
		Instance = this;
		startTime = 0f;
		
		isReadyToReceiveClicks = false;
		ClickReceived = false;
		CrystalCount = 0;
		
		StartCoroutine(CoroutineUpdate());
	}
	
	/// <summary>
	/// Acts as the per-frame update. The yield comes first, so each check runs one frame later.
	/// When a loading flag is seen, the loop is cleared and the matching CritterEscape transition
	/// runs once; chapter 0 returns to chapter select instead of level select.
	/// </summary>
	IEnumerator CoroutineUpdate()
	{
		while (needsUpdating)
		{
			yield return null;
			if (isLoadingMain)
			{
				needsUpdating = false;
				if (CritterEscape.CurrentChapter == 0)
				{
					CritterEscape.ReturnToChapterSelect();	
				}
				else
				{
					CritterEscape.ReturnToLevelSelect();
				}
			}
			else if (isLoadingNextLevel)
			{
				needsUpdating = false;
				CritterEscape.NextLevel();
			}
			else if (isLoadingSameLevel)
			{
				needsUpdating = false;
				CritterEscape.ReloadLevel();
			}
			else
			{
				DoUpdate();
				HandleIntroAnimations();
			}
		}
	}
	
	/// <summary>
	/// Samples the left mouse button once per frame. mouseDownLastFrame is copied after DoClick, so
	/// DoClick sees this frame's state against the previous one and can detect press and release
	/// edges.
	/// </summary>
	void DoUpdate ()
	{
		if(isReadyToReceiveClicks && !ClickReceived)
		{
			mouseDownThisFrame = Input.GetKey(KeyCode.Mouse0); 		//mouse button down
			DoClick();
			mouseDownLastFrame = mouseDownThisFrame;
		}
	}
	
	/// <summary>
	/// Depends on DoUpdate having set mouseDownThisFrame for the current frame.
	/// </summary>
	public void DoClick ()
	{
		float mouseX = Input.mousePosition.x;
		// Input.mousePosition has its origin at the bottom-left. Flipping y matches the top-left
		// Rects used by the sprites.
		float mouseY = Screen.height-Input.mousePosition.y;
		
		// A press edge only records the position; all actions happen on release.
		if( !mouseDownLastFrame && mouseDownThisFrame )
		{
			mouseDown = new Vector2(mouseX,mouseY);	
		}
		
		if( mouseDownLastFrame && !mouseDownThisFrame)
		{
			mouseUp = new Vector2(mouseX,mouseY);
			
			// Both the press and the release must land in the same button, so dragging off a
			// button cancels it. The first match wins.
			if(ReloadLevel.ScreenPosition.Contains(mouseDown) && ReloadLevel.ScreenPosition.Contains(mouseUp))
			{
				StartCoroutine("ReloadLevelClicked");
			}
			else
			if(MainMenu.ScreenPosition.Contains(mouseDown) && MainMenu.ScreenPosition.Contains(mouseUp))
			{
				StartCoroutine("MainMenuClicked");
			}
			else
			if(Continue.ScreenPosition.Contains(mouseDown) && Continue.ScreenPosition.Contains(mouseUp))
			{
				StartCoroutine("ContinueClicked");
			}
		
			// The swipe check runs on the same release as the button check, and both may act. With
			// AspectMod.x = 1.5, a drag of more than 150 pixels spins the intro object right or
			// left.
			if(mouseUp.x-mouseDown.x > 100f*GUIAtlas.AspectMod.x)
			{
				IntroScript.SpinRight();
			}
			else
			if(mouseDown.x-mouseUp.x > 100f*GUIAtlas.AspectMod.x)
			{
				IntroScript.SpinLeft();
			}
		}
	}
	
	private void ActivateUpdateCrystalText()
	{
		StartCoroutine("UpdateCrystalText");		
	}
	
	/// <summary>
	/// Shows the current count over the total and re-centres the label to its new width. After 0.02
	/// s it starts a fresh copy of itself if the count is still below the collected total. With 25
	/// collected it counts 0, 1, … 25 over roughly half a second; with 0 collected it shows
	/// "0/total" once and stops.
	/// </summary>
	IEnumerator UpdateCrystalText()
	{
		float w=Screen.width;
		float h=Screen.height;
		float w2 = w*0.5f;
		float h2 = h*0.5f;
		
		CrystalText.SetText(""+CrystalCount+"/"+CritterEscape.BonusTacosTotal);
		
		CrystalText.SetPosition( new Rect(	w2-((CrystalText.TotalWidth*0.5f)-210)*GUIAtlas.AspectMod.x,
											h2-(130)*GUIAtlas.AspectMod.y,
											0,
											0
										));
		
		yield return new WaitForSeconds(0.02f);
		
		if(CrystalCount<CritterEscape.BonusTacosCollected)
		{
			CrystalCount += 1;
			ActivateUpdateCrystalText();
		}
	}
	
	/// <summary>
	/// ClickReceived is set before anything else so input stops at once. The 2-second scale tween
	/// and the first wait are the same length. The overlay appears at 2 s, and the flag read by
	/// CoroutineUpdate is raised a second later.
	/// </summary>
	IEnumerator ReloadLevelClicked()
	{	
		ClickReceived = true;
		IntroScript.PlayReload();	
		
		SelrolinGUIInterpolation.InterpolateGUI(	ReloadLevel,
											SelrolinGUIInterpolation.ModTypes.SCALE,
											SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
											new Vector3(1f,0f,0f),
											new Vector3(1f,0f,0f),
											2f
										);
		CritterEscape.PlaySound(CritterEscape.InterLevelControl.sRetry,Vector3.zero);
		yield return new WaitForSeconds(2f);
		SetupLoadingScreen();
		yield return new WaitForSeconds(1f);
		isLoadingSameLevel = true;
		
		SetupLoadingScreen();
	}
	
	/// <summary>
	/// Same timing as ReloadLevelClicked; the flag set at 3 s makes CoroutineUpdate call NextLevel.
	/// </summary>
	IEnumerator ContinueClicked()
	{
		ClickReceived = true;
		IntroScript.PlayNext();	
		
		SelrolinGUIInterpolation.InterpolateGUI(	Continue,
											SelrolinGUIInterpolation.ModTypes.SCALE,
											SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
											new Vector3(1f,0f,0f),
											new Vector3(1f,0f,0f),
											2f
										);
		CritterEscape.PlaySound(CritterEscape.InterLevelControl.sNext,Vector3.zero);
		yield return new WaitForSeconds(2f);
		SetupLoadingScreen();
		yield return new WaitForSeconds(1f);		
		isLoadingNextLevel = true;
	}
	
	/// <summary>
	/// Same timing again; the flag set at 3 s sends CoroutineUpdate back to chapter or level
	/// select.
	/// </summary>
	IEnumerator MainMenuClicked()
	{
		ClickReceived = true;
		IntroScript.PlayMain();	
		
		SelrolinGUIInterpolation.InterpolateGUI(	MainMenu,
											SelrolinGUIInterpolation.ModTypes.SCALE,
											SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP,
											new Vector3(1f,0f,0f),
											new Vector3(1f,0f,0f),
											2f
										);
		CritterEscape.PlaySound(CritterEscape.InterLevelControl.sMain,Vector3.zero);
		yield return new WaitForSeconds(2f);
		SetupLoadingScreen();
		yield return new WaitForSeconds(1f);
		isLoadingMain = true;
	}
	
	/// <summary>
	/// Builds a full-screen dark backing and a centred loading label on the shared layer. New
	/// sprites are created on each call.
	/// </summary>
	public void SetupLoadingScreen()
	{
		float w=Screen.width;
		float h=Screen.height;
		float w2 = w*0.5f;
		float h2 = h*0.5f;
	
		float xSheetMod = GUIAtlas.AspectMod.x;
		float ySheetMod = GUIAtlas.AspectMod.y;
		
		LoadingBG = new Sprite(mLoadingGraphicsAtlas);
		SpriteCollection.PushBack(mLoadingLayer,LoadingBG);
		LoadingBG.TexturePosition = new Rect(GUIAtlas.LoadingGraphicsAtlas_GRAPHIC_BlackSpace);
		LoadingBG.Alpha = 0f;
		
		Loading = new Sprite(mLoadingTextAtlas);
		SpriteCollection.PushBack(mLoadingLayer,Loading);
		Loading.TexturePosition = new Rect(GUIAtlas.LoadingTextAtlas_TEXT_WhiteStrokedLoading);
		Loading.Alpha = 0f;
		
		// Position is set while both sprites are still at alpha 0; then they are made visible, the
		// backing at 0.85 so the results screen still shows faintly.
		LoadingBG.ScreenPosition = new Rect(0f,0f,w,h);
		Loading.ScreenPosition = new Rect(	w2-Loading.TexturePosition.width*xSheetMod*0.5f,
											h2-Loading.TexturePosition.height*ySheetMod*0.5f,
											Loading.TexturePosition.width*xSheetMod,
											Loading.TexturePosition.height*ySheetMod
										);
		LoadingBG.Alpha = 0.85f;
		Loading.Alpha = 1f;
	}
	
	
	public static float TimeTallyStarted = 0;
	
	/// <summary>
	/// Runs the intro timeline on real time, so Time.timeScale does not affect it. Each step starts
	/// once its threshold passes and its flag is still clear. After a long frame, several steps can
	/// start in the same call.
	/// </summary>
	public void HandleIntroAnimations()
	{
		// Zero means not started; the first call records the start time.
		if(startTime == 0f)
		{
			startTime = Time.realtimeSinceStartup;
		}
		
		float t = Time.realtimeSinceStartup-startTime;
		
		// At 0.1 s the four frame pieces slide onto the screen over 0.2 s, using the offsets
		// described in Redraw.
		if(t > 0.1f && !a1)
		{
			a1 = true;
			SelrolinGUIInterpolation.InterpolateGUI(BGTopStretch,
												SelrolinGUIInterpolation.ModTypes.POSITION,
												SelrolinGUIInterpolation.InterpolationTypes.EASEOUT,
												new Vector3(0,0,0),
												new Vector3(0f,(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop.height+40f)*GUIAtlas.AspectMod.y,0),
												0.2f
												);
			SelrolinGUIInterpolation.InterpolateGUI(BGBottomStretch,
												SelrolinGUIInterpolation.ModTypes.POSITION,
												SelrolinGUIInterpolation.InterpolationTypes.EASEOUT,
												new Vector3(0,0,0),
												new Vector3(0f,-1f*(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameBottom.height+30f)*GUIAtlas.AspectMod.y,0),
												0.2f
												);
			SelrolinGUIInterpolation.InterpolateGUI(BGTop,
												SelrolinGUIInterpolation.ModTypes.POSITION,
												SelrolinGUIInterpolation.InterpolationTypes.EASEOUT,
												new Vector3(0,0,0),
												new Vector3(0f,(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameTop.height+40f)*GUIAtlas.AspectMod.y,0),
												0.2f
												);
			SelrolinGUIInterpolation.InterpolateGUI(BGBottom,
												SelrolinGUIInterpolation.ModTypes.POSITION,
												SelrolinGUIInterpolation.InterpolationTypes.EASEOUT,
												new Vector3(0,0,0),
												new Vector3(0f,(GUIAtlas.LoadingTextAtlas_GRAPHIC_FrameBottom.height+30f)*-GUIAtlas.AspectMod.y,0),
												0.2f
												);
		}
		
		// At 0.3 s the panel and illustration fade to full alpha, and the dark covers fade only to
		// 0.3.
		if(t > 0.3f && !a2)
		{
			a2 = true;
			MainPanel.AnimateAlpha(1f,0.3f,SelrolinGUIInterpolation.InterpolationTypes.EASEIN);
			SelrolinGUIInterpolation.InterpolateGUI(PanelCoverBL,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0f,0f,0f),
												new Vector3(0.3f,0f,0f),
												0.3f
												);
			SelrolinGUIInterpolation.InterpolateGUI(PanelCoverBC,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0f,0f,0f),
												new Vector3(0.3f,0f,0f),
												0.3f
												);
			SelrolinGUIInterpolation.InterpolateGUI(PanelCoverBR,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0f,0f,0f),
												new Vector3(0.3f,0f,0f),
												0.3f
												);
			SelrolinGUIInterpolation.InterpolateGUI(PanelCoverBD,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0f,0f,0f),
												new Vector3(0.3f,0f,0f),
												0.3f
												);
			SelrolinGUIInterpolation.InterpolateGUI(PanelCoverLD,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0f,0f,0f),
												new Vector3(0.3f,0f,0f),
												0.3f
												);
			SelrolinGUIInterpolation.InterpolateGUI(Illustration,
												SelrolinGUIInterpolation.ModTypes.ALPHA,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(0,0,0),
												new Vector3(1f,0f,0f),
												0.3f
												);
		}

		if(t > 0.5f && !a6)
		{
			a6 = true;
			LevelText.AnimateAlpha(1f,0.3f,SelrolinGUIInterpolation.InterpolationTypes.EASEIN);
		}
		
		// At 0.6 s the crystal icon pops in and the tally count-up begins.
		if(t > 0.6f && !a3)
		{
			a3 = true;
			SelrolinGUIInterpolation.InterpolateGUI(CrystalImage,
												SelrolinGUIInterpolation.ModTypes.SCALE,
												SelrolinGUIInterpolation.InterpolationTypes.ELASTIC,
												new Vector3(0,0,0),
												new Vector3(1,0,0),
												1.5f
												);
			ActivateUpdateCrystalText();
		}


		// Buttons pop in with elastic scaling 0.1 s apart: reload, then menu, then continue.
		if(t > 1.0f && !a9)
		{
			a9 = true;
			SelrolinGUIInterpolation.InterpolateGUI(ReloadLevel,
												SelrolinGUIInterpolation.ModTypes.SCALE,
												SelrolinGUIInterpolation.InterpolationTypes.ELASTIC,
												new Vector3(0,0,0),
												new Vector3(1,0,0),
												1.5f
												);
		}
		
		if(t > 1.10f && !a10)
		{
			a10 = true;
			SelrolinGUIInterpolation.InterpolateGUI(MainMenu,
												SelrolinGUIInterpolation.ModTypes.SCALE,
												SelrolinGUIInterpolation.InterpolationTypes.ELASTIC,
												new Vector3(0,0,0),
												new Vector3(1,0,0),
												1.5f
												);
		}
		if(t > 1.20f && !a11)
		{
			a11 = true;
			SelrolinGUIInterpolation.InterpolateGUI(Continue,
												SelrolinGUIInterpolation.ModTypes.SCALE,
												SelrolinGUIInterpolation.InterpolationTypes.ELASTIC,
												new Vector3(0,0,0),
												new Vector3(1,0,0),
												1.5f
												);
		}

		// At 1.8 s the heading shrinks from 10x to normal size over 0.2 s.
		if(t > 1.8f && !a4)
		{
			a4 = true;
			
			SelrolinGUIInterpolation.InterpolateGUI(Phrase,
												SelrolinGUIInterpolation.ModTypes.SCALE,
												SelrolinGUIInterpolation.InterpolationTypes.EASEIN,
												new Vector3(10f,0,0),
												new Vector3(1,0,0),
												0.2f
												);
		}
		
		// Clicks are accepted only after 3 s, when the tweens started above have had time to
		// finish.
		if(t > 3.0f && !a12)
		{
			a12 = true;
			
			isReadyToReceiveClicks = true;
		}
	}
}
