/*
 * Builds and runs the title screen. Setup loads an intro prefab and a per-language atlas material,
 * then makes one sprite per title element on a new sprite-collection layer and lays them out
 * through Redraw, which can run again with new screen sizes. Once the component starts, a
 * coroutine calls DoUpdate at the end of every frame; DoUpdate quits on Escape, turns raw mouse
 * state into press and release edges for DoClick, and fades the optional intro background. DoClick
 * acts on a button only when both press and release fall in its rect, and it may open menus, play
 * thumps or run the gear coroutine that moves four buttons out and back. Most state is static, so
 * Setup must have run before the first click is handled, and Close tears down the intro, the snow
 * particles and the component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Instance points to the component whose Start ran last, and Close destroys that component.
/// </summary>
public class StartMenu : MonoBehaviour
{
	// Just a bunch of statics because this is a singleton class! Great! yay!
	
	public static Sprite	ButtonPlay;
	public static Sprite	ButtonInfo;
	public static Sprite	ButtonMedia;
	public static Sprite	ButtonOptions;
	public static Sprite	ButtonMoreMuck;
	public static Sprite	ButtonCrystal;
	public static Sprite	ButtonGear;
	public static Sprite	CritterText;
	public static Sprite	EscapeText;
	public static Sprite	ButtonStore;
	public static Sprite	AdExclamation;
	public static Sprite	GearExclamation;
	public static List <Sprite>	Particles;
	public static Sprite 	IntroBG;
	/// <summary>
	/// Setup reads this to pick the background's starting alpha. DoUpdate reads it to decide
	/// whether to fade, and sets it back to false once alpha reaches 0.
	/// </summary>
	public static bool UseIntroBG = false;
	public static Sprite StartMenuBG = null;
	
	public static GameObject Intro;
	public static float TimeStarted;
	
	public static float ButtonGearX;
	public static float ButtonGearXLimit;
	/// <summary>
	/// Setup sets this to 1 / ButtonGearXLimit, which is about 0.00833 for the limit of 120.
	/// </summary>
	public static float ButtonGearXLimitInv;
	public static bool ButtonGearAnimate;
	public static bool ButtonGearAnimateOut;
	
	/// <summary>
	/// These hold the press and release points in top-left-origin screen coordinates, matching the
	/// sprites' ScreenPosition rects; DoClick tests both points against each button.
	/// </summary>
	protected Vector2 mouseDown;
	protected Vector2 mouseUp;
	/// <summary>
	/// These hold the Mouse0 state from the previous and current DoUpdate; a change between them is
	/// what DoClick treats as a press or a release.
	/// </summary>
	protected bool mouseDownLastFrame;
	protected bool mouseDownThisFrame;
	
	public static bool MobageOptionsOpened;
	
	/// <summary>
	/// ShowAdExclamation sets this and Setup resets it; Start reads it to decide whether to start
	/// the ad thump loop.
	/// </summary>
	public static bool IsShowingAdExclamation = false;
	/// <summary>
	/// Redraw sets this when the GEAR pref is 0 and a gear click clears it. It decides whether
	/// GearExclamationLoop is started and whether each tick of that loop thumps.
	/// </summary>
	public static bool IsShowingGearExclamation = false;
	public static StartMenu Instance;
	
	/// <summary>
	/// Guards AnimateButtonGear, so a gear click during the 0.5 s of a running animation does
	/// nothing.
	/// </summary>
	protected bool isAnimatingGear;
	protected bool isAnimatingMobage;
	
	/// <summary>
	/// This class never assigns it; Close destroys it if it has been set.
	/// </summary>
	public static SelrolinParticle2dSystem snowParticles;
	
	/// <summary>
	/// Returns the index of the single layer onto which every title sprite is pushed.
	/// </summary>
	public static int Setup ()
	{
		// The intro prefab is kept in Intro so Close can destroy it.
		Intro = (GameObject)Instantiate(Resources.Load("Intros/MainIntro"));
		
		// New Texture Atlas
		Material mat = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/mTitleAtlas_" + CritterEscape.CurrentLanguage) as Material;
		
		// Add layer in the gui sprite collection
		int layer = SpriteCollection.AddLayer();
		// Both flags are reset on each Setup; the ad flag becomes true again only if Redraw finds
		// new ads.
		IsShowingAdExclamation = false;
		MobageOptionsOpened = false;
		
		// Every sprite follows the same steps: create it on the shared material, push it onto the
		// layer, then pick its atlas rect. Redraw sizes each screen rect from that atlas rect, so
		// TexturePosition must be set before Redraw runs.
		CritterText = new Sprite (mat);
		SpriteCollection.PushBack (layer, CritterText);
		CritterText.TexturePosition = new Rect (GUIAtlas.TitleAtlas_TEXT_CritterTitle);
		
		EscapeText = new Sprite (mat);
		SpriteCollection.PushBack (layer, EscapeText);
		EscapeText.TexturePosition = new Rect (GUIAtlas.TitleAtlas_TEXT_EscapeTitle);
		
		ButtonPlay = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonPlay);
		ButtonPlay.TexturePosition = new Rect (GUIAtlas.TitleAtlas_TEXT_PlayButton);
		
		ButtonCrystal = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonCrystal);
		ButtonCrystal.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_CrystalButton);
		
		ButtonInfo = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonInfo);
		ButtonInfo.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_InfoButton);
		
		ButtonMedia = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonMedia);
		ButtonMedia.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_MediaButton);
		
		ButtonOptions = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonOptions);
		ButtonOptions.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_SettingsButton);
		
		ButtonMoreMuck = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonMoreMuck);
		ButtonMoreMuck.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_MoreMuckButton);
		
		ButtonStore = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonStore);
		ButtonStore.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_StoreButton);
		
		AdExclamation = new Sprite (mat);
		SpriteCollection.PushBack (layer, AdExclamation);
		AdExclamation.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_AdExclamation);
		
		ButtonGear = new Sprite (mat);
		SpriteCollection.PushBack (layer, ButtonGear);
		ButtonGear.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_GearButton);
		
		GearExclamation = new Sprite (mat);
		SpriteCollection.PushBack (layer, GearExclamation);
		GearExclamation.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_AdExclamation);
		
		// With ButtonGearAnimateOut false, the first gear click runs the branch of
		// AnimateButtonGear that scales the four buttons from 0.3 up to 1.
		ButtonGearX = 0f;
		ButtonGearXLimit = 120f;
		ButtonGearXLimitInv = 1f / ButtonGearXLimit;
		ButtonGearAnimate = false;
		ButtonGearAnimateOut = false;
		
		// Made whether or not it is shown: this call and Redraw both place it.
		IntroBG = new Sprite (mat);
		SpriteCollection.PushBack (layer, IntroBG);
		IntroBG.TexturePosition = new Rect (GUIAtlas.TitleAtlas_GRAPHIC_WhiteSpace);
		
		// When UseIntroBG is false the background is kept, but hidden.
		if (UseIntroBG)
		{
			IntroBG.Alpha = 1f;
		}
		else
		{
			IntroBG.Alpha = 0f;
		}
		
		TimeStarted = Time.time;
		
		
		// Redraw runs last because it reads every sprite's TexturePosition and writes IntroBG's
		// rect; on null statics it would fail.
		Redraw(Screen.width, Screen.height);
		
		return layer;
	}
	
	/// <summary>
	/// Every rect is the atlas size times the AspectMod factors, with offsets also scaled. For
	/// example, Play is centred and raised by (h/2 + 90) * modY above the centre line. Store and
	/// MoreMuck sit 15 scaled units in from the bottom corners.
	/// </summary>
	public static void Redraw (int screenWidth, int screenHeight)
	{
		
		// Sprite rects use y measured from the top, so each "height - ..." offset is a distance up
		// from the bottom edge.
		float width = screenWidth;
		float height = screenHeight;
		float centerX = width * 0.5f;
		float centerY = height * 0.5f;
		
		float modX = GUIAtlas.AspectMod.x;
		float modY = GUIAtlas.AspectMod.y;
		
		IntroBG.ScreenPosition = new Rect (0f, 0f, width, height);
		
		// A GEAR value of 0 means no gear click has stored 1 yet. DoClick writes 1 on the first
		// gear click, so later Redraws skip this block.
		if(PreviewLabs.PlayerPrefs.GetInt("GEAR") == 0)
		{
			IsShowingGearExclamation = true;
			// The marker is centred over the gear, 1 scaled unit to the left. Its bottom sits 242
			// scaled units above the screen bottom, against 200 for the gear's, so it rests above
			// the gear. The scale thump from 0 to 1 pops it in.
			GearExclamation.ScreenPosition = new Rect (
				centerX - ((GearExclamation.TexturePosition.width * 0.5f) + 1f) * modX, 
				height - (GearExclamation.TexturePosition.height + 242f) * modY, 
				GearExclamation.TexturePosition.width * modX, 
				GearExclamation.TexturePosition.height * modY
			);
		
			SelrolinGUIInterpolation.InterpolateGUI (GearExclamation, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, 
				new Vector3(0f, 0f, 0f), 
				new Vector3(1f, 0f, 0f), 
				1f);
		}
		
		
		// The two title halves flank the centre line with a 20-unit gap each, 40 scaled units
		// apart in total, and both sit 25 scaled units from the top. For example, with modX 1, a
		// 300-wide Critter and centre 512, it starts at 512 - 320 = 192.
		CritterText.ScreenPosition = new Rect (
			centerX - (CritterText.TexturePosition.width + 20f) * modX, 
			25f * modY, 
			CritterText.TexturePosition.width * modX, 
			CritterText.TexturePosition.height * modY
		);
		
		EscapeText.ScreenPosition = new Rect (
			centerX + 20f * modX, 
			25f * modY, 
			EscapeText.TexturePosition.width * modX, 
			EscapeText.TexturePosition.height * modY
		);
		
		ButtonPlay.ScreenPosition = new Rect (
			centerX - ButtonPlay.TexturePosition.width * modX * 0.5f, 
			centerY - (ButtonPlay.TexturePosition.height * 0.5f + 90f) * modY, 
			ButtonPlay.TexturePosition.width * modX, 
			ButtonPlay.TexturePosition.height * modY
		);
		
		// Gear, Info, Media, Options and Crystal share the horizontal centre. The four smaller
		// buttons have their bottoms 210 scaled units up and the gear has its bottom at 200, so
		// they start stacked on one spot by the gear until AnimateButtonGear moves them.
		ButtonGear.ScreenPosition = new Rect (
			centerX - ButtonGear.TexturePosition.width * 0.5f * modX, 
			height - (ButtonGear.TexturePosition.height + 200f) * modY, 
			ButtonGear.TexturePosition.width * modX, 
			ButtonGear.TexturePosition.height * modY
		);
		
		ButtonInfo.ScreenPosition = new Rect (
			centerX - ButtonInfo.TexturePosition.width * 0.5f * modX, 
			height - (ButtonInfo.TexturePosition.height + 210f) * modY, 
			ButtonInfo.TexturePosition.width * modX, 
			ButtonInfo.TexturePosition.height * modY
		);
		
		ButtonMedia.ScreenPosition = new Rect (
			centerX - ButtonMedia.TexturePosition.width * 0.5f * modX, 
			height - (ButtonMedia.TexturePosition.height + 210f) * modY, 
			ButtonMedia.TexturePosition.width * modX, 
			ButtonMedia.TexturePosition.height * modY
		);
		
		ButtonOptions.ScreenPosition = new Rect (
			centerX - ButtonOptions.TexturePosition.width * 0.5f * modX, 
			height - (ButtonOptions.TexturePosition.height + 210f) * modY, 
			ButtonOptions.TexturePosition.width * modX, 
			ButtonOptions.TexturePosition.height * modY
		);
		
		ButtonCrystal.ScreenPosition = new Rect (
			centerX - ButtonCrystal.TexturePosition.width * 0.5f * modX, 
			height - (ButtonCrystal.TexturePosition.height + 210f) * modY, 
			ButtonCrystal.TexturePosition.width * modX, 
			ButtonCrystal.TexturePosition.height * modY
		);
		
		// Example: on a 1024x768 screen with mod 1 and a 100x80 store button, x = 1024 - 115 = 909
		// and y = 768 - 95 = 673, leaving 15 px to the right and bottom edges.
		ButtonStore.ScreenPosition = new Rect(
			width - (ButtonStore.TexturePosition.width + 15f) * modX,
			height - (ButtonStore.TexturePosition.height + 15f) * modY,
			ButtonStore.TexturePosition.width * modX,
			ButtonStore.TexturePosition.height * modY
			);
		
		ButtonMoreMuck.ScreenPosition = new Rect(
			15f * modX,
			height - (ButtonMoreMuck.TexturePosition.height + 15f) * modY,
			ButtonMoreMuck.TexturePosition.width * modX,
			ButtonMoreMuck.TexturePosition.height * modY
			);
		
		// Each Redraw while new ads exist repeats ShowAdExclamation and its pop-in thump.
		if(CritterEscape.NewAdsExist)
		{
			ShowAdExclamation();
		}
		
	}
	
	/// <summary>
	/// Places the ad marker 97 scaled units from the left with its top 112 scaled units above the
	/// bottom, near the MoreMuck button, and pops it in with a 0-to-1 scale thump. It reads
	/// Screen.height directly rather than the size passed to Redraw.
	/// </summary>
	public static void ShowAdExclamation()
	{
		float modX = GUIAtlas.AspectMod.x;
		float modY = GUIAtlas.AspectMod.y;
		float height = Screen.height;
		IsShowingAdExclamation = true;
		AdExclamation.ScreenPosition = new Rect(97f * modX, height - 112f * modY, AdExclamation.TexturePosition.width * modX, AdExclamation.TexturePosition.height * modY);
		SelrolinGUIInterpolation.InterpolateGUI (AdExclamation, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, 
		    new Vector3(0f, 0f, 0f), 
		    new Vector3(1f, 0f, 0f), 
		    1f);
	}
	
	/// <summary>
	/// Each target is null-checked, so Close can run when any of them was never set.
	/// Destroy(Instance) removes the StartMenu component, which ends its coroutines; the static
	/// sprites and flags keep their values.
	/// </summary>
	public static void Close ()
	{
		if (Intro != null)
		{
			Destroy (Intro);
		}
		
		if (snowParticles != null)
		{
			snowParticles.Destroy();
		}
		
		if(Instance != null)
		{
			Destroy(Instance);
		}
	}
	
	/// <summary>
	/// Each exclamation loop is started only if its flag is already set at this point. A flag
	/// raised after Start, for example by a later ShowAdExclamation, does not start a loop.
	/// </summary>
	void Start ()
	{
		Instance = this;
		
		StartCoroutine(CoroutineUpdate());
		
		// Make the new ad and gear exclamations flash
		if(IsShowingAdExclamation)
		StartCoroutine("AdExclamationLoop");
		if(IsShowingGearExclamation)
		StartCoroutine("GearExclamationLoop");
		
		
		Instance = this;
	}
	
	/// <summary>
	/// Every second, if the flag is set, this re-thumps the marker at scale 1. While the flag is
	/// false the loop keeps waiting and does nothing, and it runs until the component is destroyed.
	/// </summary>
	private IEnumerator AdExclamationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			if(IsShowingAdExclamation)
			SelrolinGUIInterpolation.InterpolateGUI (AdExclamation, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, 
			                                    new Vector3(1f, 0f, 0f), 
			                                    new Vector3(1f, 0f, 0f), 
			                                    1f);
	    }
	}
	
	/// <summary>
	/// Follows the same pattern as AdExclamationLoop: a gear click clears the flag, so the thumps
	/// stop while the loop keeps ticking.
	/// </summary>
	private IEnumerator GearExclamationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			if(IsShowingGearExclamation)
			{
				SelrolinGUIInterpolation.InterpolateGUI (GearExclamation, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, 
				    new Vector3(1f, 0f, 0f), 
				    new Vector3(1f, 0f, 0f),
					1f);
			}
		}
	}
	
	/// <summary>
	/// Waiting for end of frame makes DoUpdate run once per frame after rendering, in place of an
	/// Update method.
	/// </summary>
	private IEnumerator CoroutineUpdate ()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame ();
			DoUpdate ();
		}
	}
	
	private void DoUpdate ()
	{
		// For when our lovely players hit the back/escape button
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.Quit ();
			return;
		}
		// The Menu key skips the rest of this frame, including the mouse bookkeeping, so
		// mouseDownLastFrame keeps its old value.
		if (Input.GetKeyDown (KeyCode.Menu))
		{
			return;
		}
		// To determine if we're clicking or not
		mouseDownThisFrame = Input.GetKey (KeyCode.Mouse0);
		
		// DoClick must run before mouseDownLastFrame is updated, because it compares the two
		// values to find edges. Updating first would make them equal, and no press or release
		// would ever be seen.
		DoClick ();
		mouseDownLastFrame = mouseDownThisFrame;
		
		//------////////////////
		//- INTRO STUFF HERE -//
		//------////////////////
		
		if (UseIntroBG)
		{	
			// The fade speed is 4 alpha per second: from 1 the alpha reaches 0 in 0.25 s, about 15
			// frames at 60 fps.
			if (IntroBG.Alpha > 0f)
			{
				IntroBG.Alpha -= (Time.deltaTime * 4f);
				
				// The clamp lets the exact check below hit 0, which turns the fade off for good.
				if (IntroBG.Alpha < 0f)
				{
					IntroBG.Alpha = 0f;
				}
				
				if (IntroBG.Alpha == 0f)
				{
					UseIntroBG = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the release edge acts. Buttons are tested in a fixed order, and the first whose rect
	/// holds both the press and release points handles the click and returns, so where rects
	/// overlap the earlier button wins, starting with the gear. A drag that starts on one button
	/// and ends on another triggers neither.
	/// </summary>
	public void DoClick ()
	{	// Windows Click
		float mouseX = Input.mousePosition.x;
		// Input.mousePosition has its origin at the bottom-left; flipping y puts it in the same
		// top-left space as the ScreenPosition rects.
		float mouseY = Screen.height - Input.mousePosition.y;
		
		if (!mouseDownLastFrame && mouseDownThisFrame)
		{
			mouseDown = new Vector2 (mouseX, mouseY);
		}
		
		if (mouseDownLastFrame && !mouseDownThisFrame)
		{
			mouseUp = new Vector2 (mouseX, mouseY);
			
			//If we're clicking the Gear Button
			if (ButtonGear.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonGear.ScreenPosition.Contains (mouseUp))
				{
					// Storing 1 stops Redraw from showing the gear marker again; from here the
					// marker is hidden both by the flag and by zero alpha.
					PreviewLabs.PlayerPrefs.SetInt("GEAR", 1);
					
					IsShowingGearExclamation = false;
					GearExclamation.Alpha = 0f;
					StartCoroutine("AnimateButtonGear");
					return;
				}
			}
			
			//If we're clicking the Info Button
			if (ButtonInfo.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonInfo.ScreenPosition.Contains (mouseUp))
				{
					CritterEscape.PlaySound (CritterEscape.sClick, Vector3.zero);
					CritterEscape.DisplayMenu ("AboutPage");
					return;
				}
			}
			
			//If we're clicking the Options Button
			if (ButtonOptions.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonOptions.ScreenPosition.Contains (mouseUp))
				{
					CritterEscape.PlaySound (CritterEscape.sClick, Vector3.zero);
					CritterEscape.DisplayMenu ("SettingsMenu");
					return;
				}
			}
			
			// If We're clicking the media Button
			if (ButtonMedia.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonMedia.ScreenPosition.Contains (mouseUp))
				{
					CritterEscape.PlaySound (CritterEscape.sClick, Vector3.zero);
					CritterEscape.DisplayMenu ("MediaMenu");
					return;
				}
			}
			
			// If we're clicking the MoreMuck Button
			if (ButtonMoreMuck.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonMoreMuck.ScreenPosition.Contains (mouseUp))
				{
					if(Application.internetReachability == NetworkReachability.NotReachable)
					{
						CritterEscape.ShowAlert("No internet connection!", "More Muck requires an internet connection, please try again later.", "Okay");
					}
					else
					{
						CritterEscape.DisplayMenu ("MoreMuckMenu");
					}
					return;
				}
			}
			
			// If we're clicking the crystal button
			if (ButtonCrystal.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonCrystal.ScreenPosition.Contains (mouseUp))
				{
					CritterEscape.PlaySound (CritterEscape.sClick, Vector3.zero);
					
					// The crystal gives feedback only: a click sound and a short thump, with no
					// menu.
					SelrolinGUIInterpolation.InterpolateGUI (ButtonCrystal, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 2f);
					return;
				}
			}
			
			// If we're clicking the Play Button
			if (ButtonPlay.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonPlay.ScreenPosition.Contains (mouseUp))
				{
					// Play runs as a coroutine so that the menu change happens after the press
					// animation has started.
					StartCoroutine("PlayHit");
					return;
				}
			}
			
			// If We're clicking the Store Button
			if (ButtonStore.ScreenPosition.Contains (mouseDown))
			{
				if (ButtonStore.ScreenPosition.Contains (mouseUp))
				{
					StartCoroutine("StoreHit");
				}
			}
		}
		
	}
	
	/// <summary>
	/// Only writes a log line.
	/// </summary>
	public void OnMobageCommunityDismiss ()
	{
		Debug.Log ("Mobage Community UI Dismissed");
	}
	
	/// <summary>
	/// Both branches start the same gear thump, then scale and move Info, Media, Crystal and
	/// Options over 0.5 s. The branches mirror each other: one scales from 1 to 0.3 and the other
	/// from 0.3 to 1, and each position target is the negation of the other branch's, e.g. Crystal
	/// gets (-235, -10) against (235, 10) scaled units.
	/// </summary>
	private IEnumerator AnimateButtonGear ()
	{
		if (!isAnimatingGear)
		{
			isAnimatingGear = true;
			float modX = GUIAtlas.AspectMod.x;
			float modY = GUIAtlas.AspectMod.y;
			
			if (ButtonGearAnimateOut)
			{
				SelrolinGUIInterpolation.InterpolateGUI (ButtonGear, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 1f);
				
				SelrolinGUIInterpolation.InterpolateGUI (ButtonInfo, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(1f, 0f, 0f), new Vector3(0.3f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonMedia, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(1f, 0f, 0f), new Vector3(0.3f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonCrystal, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(1f, 0f, 0f), new Vector3(0.3f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonOptions, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(1f, 0f, 0f), new Vector3(0.3f, 0f, 0f), 0.5f);
				
				SelrolinGUIInterpolation.InterpolateGUI (ButtonInfo, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(120f * modX, -5f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonMedia, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(-120f * modX, -5f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonCrystal, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(-235f * modX, -10f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonOptions, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(0f * modX, -120f * modY, 0f), 0.5f);
			}
			else
			{
				SelrolinGUIInterpolation.InterpolateGUI (ButtonGear, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.THUMP, new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 1f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonInfo, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0.3f, 0f, 0f), new Vector3(1f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonMedia, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0.3f, 0f, 0f), new Vector3(1f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonCrystal, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0.3f, 0f, 0f), new Vector3(1f, 0f, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonOptions, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0.3f, 0f, 0f), new Vector3(1f, 0f, 0f), 0.5f);
				
				SelrolinGUIInterpolation.InterpolateGUI (ButtonInfo, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(-120f * modX, 5f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonMedia, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(120f * modX, 5f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonCrystal, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(235f * modX, 10f * modY, 0f), 0.5f);
				SelrolinGUIInterpolation.InterpolateGUI (ButtonOptions, SelrolinGUIInterpolation.ModTypes.POSITION, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT, new Vector3(0f, 0f, 0f), new Vector3(0f * modX, 120f * modY, 0f), 0.5f);
			}
			
			CritterEscape.PlaySound (CritterEscape.sClick, Vector3.zero);
			ButtonGearAnimate = true;
			// The flip comes after the animations start, so the next click runs the other branch.
			ButtonGearAnimateOut = !ButtonGearAnimateOut;
			// isAnimatingGear stays true for the 0.5 s the animations take, so clicks in that
			// window are ignored.
			yield return new WaitForSeconds(0.5f);
			
			isAnimatingGear = false;
		}
		yield return null;
	}
	
	/// <summary>
	/// A first play starts the intro cut scene; otherwise chapter select opens. Either switch comes
	/// 0.4 s after the thump and sound start.
	/// </summary>
	private IEnumerator PlayHit ()
	{
		SelrolinGUIInterpolation.InterpolateGUI (ButtonPlay, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 2f);
		CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
		yield return new WaitForSeconds(0.4f);
	
		if(HelpScreen.IsFirstPlay)
		{
			CritterEscape.LoadCutScene("CritterEscape_Intro.mp4");
		}
		else
		{
			CritterEscape.DisplayMenu("ChapterSelect");
		}
	}
	
	/// <summary>
	/// Waits one frame, then checks reachability: it shows an alert when no network is reachable
	/// and opens the store menu otherwise.
	/// </summary>
	private IEnumerator StoreHit ()
	{
		yield return null;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			CritterEscape.ShowAlert("No internet connection!", "The Store requires an internet connection, please try again later.", "Okay");
		}
		else
		{
			CritterEscape.DisplayMenu("StoreMenu");
		}
	}
	

}
