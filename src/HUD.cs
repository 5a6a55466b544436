/*
 * Builds and runs the in-level heads-up display. Setup creates every sprite and enemy pointer on
 * one new sprite layer. Redraw then lays them out for the current screen size and challenge state.
 * Once a HUD component starts, one coroutine reads input at the end of every frame to drive the
 * pause button, the touch joystick and swipe movement, and another calls Redraw every half second.
 * Almost all state is static and shared with CritterEscape, whose counters, control scheme and
 * DFocus/DTouch points are read and written here. Setup must run before Redraw or any input
 * handling, since both use the sprites it creates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static members hold the HUD sprites and flags for the whole scene. Instance members only track
/// mouse or touch state between frames for the component whose coroutines run the input loop.
/// </summary>
public class HUD : MonoBehaviour {
	public static Sprite GoggleOverlay;
	public static Sprite Alarm;
	public static Sprite Fader;
	public static Sprite Pause;
	public static Sprite ChallengeStar;
	public static Sprite Joystick;
	public static Sprite JoystickToggle;
	public static Sprite AnimStar;
	public static Sprite Crystal;
	public static Sprite Present;
	public static Sprite ChallengeName;
	
	public static TextLabel ChallengeText;
	
	/// <summary>
	/// Holds one pointer per enemy found under Characters. Setup rebuilds it, CoroutineUpdate moves
	/// each pointer every frame, and Close clears them.
	/// </summary>
	public static List<HUDPointer> EnemyPointers = new List<HUDPointer>();
	
	public static bool LastActive;
	
	protected Vector2 LastTouchPosition;
	protected Vector2 mouseDown;
	protected Vector2 mouseUp;
	/// <summary>
	/// Mouse0 state from the previous frame and the current one. DoClick compares the two to find
	/// the frame a press starts and the frame it ends.
	/// </summary>
	protected bool mouseDownLastFrame;
	protected bool mouseDownThisFrame;
	/// <summary>
	/// Seconds since the latest press, counted only while input is focused and not pinching. It is
	/// compared with SwipeTime.
	/// </summary>
	protected float DTimer;
	/// <summary>
	/// Length in seconds of the window after a press in which a quick drag counts as a swipe.
	/// </summary>
	protected float SwipeTime = 0.5f;
	
	/// <summary>
	/// True from a press until a release off the pause button. It gates joystick drawing and
	/// movement input.
	/// </summary>
	public static bool DFocused = false;
	
	public static bool HideHudElements = false;
	
	/// <summary>
	/// Set once the challenge readout starts fading. From then on Redraw returns early without
	/// touching anything, until Setup clears it.
	/// </summary>
	public static bool FadeOutChallengeText = false;
	
	/// <summary>
	/// ReadyDelay sets this one second after Start. Redraw only starts the fade after that.
	/// </summary>
	public static bool DelayCompleted = false;
	
	/// <summary>
	/// Knob travel radius in base units, scaled by GUIAtlas.AspectMod wherever it is placed on
	/// screen.
	/// </summary>
	public static float JoystickRadius = 80.0f;
	/// <summary>
	/// Square of the scaled radius, so it can be compared directly with squared distances.
	/// </summary>
	public static float AdjustedJoystickRadius = 0;
	/// <summary>
	/// Cap on the squared distance between touch and joystick centre. DoClick divides by it to get
	/// joystick strength.
	/// </summary>
	public static float AdjAspectDiv = 0;
	
	public static bool CrystalGogglesActive = false;
	
	// ----------------------------
	// SetUp
	// ----------------------------
	
	public static int Setup () {
		// All HUD sprites, the text label and the pointers go on this one layer, and Setup returns
		// its index.
		int LayerIndex = SpriteCollection.AddLayer();
		
		// The atlas material is chosen per language, so the language name appears twice in the
		// path: once as the folder and once in the file name.
		Material guiMat = (Material)Resources.Load("GUI/Materials/"+CritterEscape.CurrentLanguage+"/mHUDAtlas_"+CritterEscape.CurrentLanguage);
		
		// --------------------------
		// Built By Hand
		// --------------------------
		
		// Alarm
		Alarm = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Alarm);
		Alarm.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_Alarm));
		// The alarm overlay starts fully transparent.
		Alarm.Alpha = 0.0f;
		
		// Gogggles
		GoggleOverlay = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, GoggleOverlay);
		GoggleOverlay.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_GoggleOverlay));
		// The goggle overlay starts transparent; GoggleGlowRoutine fades it in.
		GoggleOverlay.Alpha = 0;
		
		// Pointers
		EnemyPointers = new List<HUDPointer>();
		
		// A GameObject named Characters must exist. GetComponentsInChildren returns its own
		// Transform plus every nested one, so enemies at any depth beneath it get a pointer.
		GameObject parent = GameObject.Find("Characters");
		
		foreach (Transform character in parent.GetComponentsInChildren<Transform>()) {
			// The checks run in this order, and the first matching component picks the pointer
			// art. Each character therefore gets at most one pointer.
			if (character.GetComponent<NPC_WelkGuard>() != null) {
				EnemyPointers.Add( new HUDPointer(LayerIndex, guiMat, character, CritterEscape.Player.CachedTransform, GUIAtlas.HUDAtlas_GRAPHIC_WelkGuardPointerUp, GUIAtlas.HUDAtlas_GRAPHIC_WelkGuardPointerDown, GUIAtlas.HUDAtlas_GRAPHIC_WelkGuardPointerLeft, GUIAtlas.HUDAtlas_GRAPHIC_WelkGuardPointerRight) );
			}
			// Adding Proper Scientists
			else if (character.GetComponent<NPC_WelkScientist>() != null) {
				EnemyPointers.Add( new HUDPointer(LayerIndex, guiMat, character, CritterEscape.Player.CachedTransform, GUIAtlas.HUDAtlas_GRAPHIC_WelkScientistPointerUp, GUIAtlas.HUDAtlas_GRAPHIC_WelkScientistPointerDown, GUIAtlas.HUDAtlas_GRAPHIC_WelkScientistPointerLeft, GUIAtlas.HUDAtlas_GRAPHIC_WelkScientistPointerRight) );
			}
			else if (character.GetComponent<NPC_Guardamaton>() != null) {
				EnemyPointers.Add( new HUDPointer(LayerIndex, guiMat, character, CritterEscape.Player.CachedTransform, GUIAtlas.HUDAtlas_GRAPHIC_GuardamatonPointerUp, GUIAtlas.HUDAtlas_GRAPHIC_GuardamatonPointerDown, GUIAtlas.HUDAtlas_GRAPHIC_GuardamatonPointerLeft, GUIAtlas.HUDAtlas_GRAPHIC_GuardamatonPointerRight) );
			}
		}
		
		// --------------------------
		// Built By Atlas Positions
		// --------------------------
		
		// Pause Button
		Pause = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Pause);
		Pause.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_PauseButton));
		
		// Star For Challenges
		ChallengeStar = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, ChallengeStar);
		// AnimStar is a second star laid over ChallengeStar, which Redraw flashes when the
		// challenge is won or lost. It starts invisible. Neither star gets a texture here; Redraw
		// picks one.
		AnimStar = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, AnimStar);
		AnimStar.Alpha = 0;
		
		// Crystal
		Crystal = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Crystal);
		Crystal.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_Crystal));
		// The crystal stays visible only if the hidden item was already found. Otherwise it waits
		// at alpha 0 and scale 0 until FoundCrystal pops it in.
		if (!CritterEscape.FoundHiddenItem) {
			Crystal.Alpha = 0;
			Crystal.Scale = 0;
		}
		
		// Present
		Present = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Present);
		Present.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_Present));
		// The present always starts hidden at scale 0 until FoundPresent shows it.
		Present.Alpha = 0;
		Present.Scale = 0;
		
		int adjustedIndex = CritterEscape.GetAdjustedIndex();
		// Reads the current level's data to learn which challenge type the HUD must show.
		LevelData ld = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter].Levels[adjustedIndex];
		
		// Text
		ChallengeText = new TextLabel( LayerIndex, guiMat, (GUIAtlas.HUDAtlas_NUMBERS_WhiteLarge) );
		
		ChallengeName = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, ChallengeName);
		// The name label comes from the enum name in lower case, so Speedy gives "speedy".
		// Training and Bully get no name texture. A name that GetRectForText does not know yields
		// an empty Rect.
		if (ld.Challenge != CritterEscape.ChallengeTypes.Training && ld.Challenge != CritterEscape.ChallengeTypes.Bully) {
			ChallengeName.TexturePosition = new Rect(GetRectForText(ld.Challenge.ToString().ToLower()));
		}
		
		// Joystick
		Joystick = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Joystick);
		Joystick.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_LargeDPadCircle));
		
		// Joystick Toggle
		JoystickToggle = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, JoystickToggle);
		JoystickToggle.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_SmallDPadCircle));
		
		// Fader
		Fader = new Sprite(guiMat);
		SpriteCollection.PushBack (LayerIndex, Fader);
		Fader.TexturePosition = new Rect((GUIAtlas.HUDAtlas_GRAPHIC_Fader));
		
		// These flags are static and outlive the previous level's HUD, so they are reset before
		// the first layout.
		DFocused = false;
		
		LastActive = false;
		
		HideHudElements = false;
		
		FadeOutChallengeText = false;
		
		DelayCompleted = false;
		
		// Averages the two aspect factors and squares the scaled radius. With AspectMod (1.5, 0.5)
		// the factor is 1, giving 80 squared = 6400.
		AdjustedJoystickRadius = Mathf.Pow(JoystickRadius * ((GUIAtlas.AspectMod.x + GUIAtlas.AspectMod.y) * 0.5f), 2);
		// Grows with screen width relative to the base resolution. A screen twice the base width
		// gives 6000 × 2 = 12000.
		AdjAspectDiv = 6000.0f * (Screen.width / CritterEscape.BaseResolution.x);
		
		// Lays everything out right away, so the HUD is positioned before the first refresh tick.
		Redraw(Screen.width, Screen.height);
		return LayerIndex;		
	}
	
	// ----------------------------
	// Redraw
	// ----------------------------
	public static void Redraw (int screenWidth, int screenHeight) {
		// Hiding zeroes the alpha of the pause, joystick and challenge elements and skips all
		// layout. Alarm, GoggleOverlay, Fader, Crystal and Present are left as they are.
		if (HideHudElements) {
			Pause.Alpha = 0;
			ChallengeStar.Alpha = 0;
			Joystick.Alpha = 0;
			JoystickToggle.Alpha = 0;
			AnimStar.Alpha = 0;
			ChallengeText.SetAlpha(0);
			ChallengeName.Alpha = 0;
			return;
		}
		
		// Once the fade has begun, nothing is laid out or rechecked again, including the joystick
		// sprites.
		if (FadeOutChallengeText) return;
		
		int adjustedIndex = CritterEscape.GetAdjustedIndex();
		LevelData ld = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter].Levels[adjustedIndex];
		
		float screenW = screenWidth;
		float screenH = screenHeight;
		
		// --------------------------
		// Built By Hand
		// --------------------------
		Alarm.ScreenPosition = new Rect(0, 0, screenW, screenH);
		// The full-screen overlays are stretched over the whole screen at every size.
		GoggleOverlay.ScreenPosition = new Rect(0, 0, screenW, screenH);
		Fader.ScreenPosition = new Rect(0, 0, screenW, screenH);
		
		// The pause button sits at a fixed 10,10 offset at its atlas size scaled by AspectMod.
		// DoClick hit-tests against this rect.
		Pause.ScreenPosition = new Rect( 10, 10, Pause.TexturePosition.width * GUIAtlas.AspectMod.x, Pause.TexturePosition.height * GUIAtlas.AspectMod.y );
		Pause.Alpha = 1;
		
		// The switch sets these two flags per challenge type. They trigger the one-time win and
		// fail animations below.
		bool completeChallenge = false;
		bool drawStarColorRed = false;
		
		// Each case picks the star colour from the live counters and writes a count into
		// ChallengeText. The layout is right-aligned: the text ends 10 units from the right edge
		// and the star sits 10 units to its left. With AspectMod 1, screenW 1024, text 60 wide and
		// star 40 wide, the text starts at 954 and the star at 904.
		switch (ld.Challenge) {
			case CritterEscape.ChallengeTypes.Bully:
				// Blue
				if (CritterEscape.EnemiesDefeated == CritterEscape.TotalEnemies) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Grey
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				// Shows progress as defeated over total, for example "3 / 5".
				ChallengeText.SetText( "" + CritterEscape.EnemiesDefeated + " / " + CritterEscape.TotalEnemies  );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
			case CritterEscape.ChallengeTypes.Greedy:
				// Blue
				if (CritterEscape.PickupsCollected == CritterEscape.TotalPickups) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Grey
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				ChallengeText.SetText( "" + CritterEscape.PickupsCollected + " / " + CritterEscape.TotalPickups  );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
			// Counts net rescues, rescued minus lost. The blue test runs first, so a level with
			// losses still turns blue if the net reaches the trapped count: rescued 5, lost 1 and
			// trapped 4 gives 4 == 4. Otherwise any loss turns the star red.
			case CritterEscape.ChallengeTypes.Heroic:
				// Blue
				if ((CritterEscape.RescuedCritters - CritterEscape.LostCritters) == CritterEscape.TrappedCritters) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Red
				else if (CritterEscape.LostCritters > 0) {
					drawStarColorRed = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_RedStar);
				}
				// Grey
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				// Shows the same net figure the test above uses.
				ChallengeText.SetText( "" + (CritterEscape.RescuedCritters - CritterEscape.LostCritters) + " / " + CritterEscape.TrappedCritters  );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
			// Risky and Sneaky show only a star, placed 10 units from the right edge, and neither
			// writes ChallengeText. One pickup (Risky) or one sighting (Sneaky) turns the star
			// red.
			case CritterEscape.ChallengeTypes.Risky:
				// Blue
				if (CritterEscape.PickupsCollected == 0) {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Red
				else {
					drawStarColorRed = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_RedStar);
				}
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (10 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
				
			case CritterEscape.ChallengeTypes.Sneaky:
				// Blue
				if (CritterEscape.TimesSeenByEnemies == 0) {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Red
				else {
					drawStarColorRed = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_RedStar);
				}
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (10 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
				
			case CritterEscape.ChallengeTypes.Speedy:
				// Time since the level started, minus the time spent paused.
				float timeElapsed = Time.time - (CritterEscape.TimeLevelStarted + CritterEscape.TimeLevelPaused);
				float timeLimit = ld.SpeedyTime;
				// Rounds up so a partial second still counts. A limit of 60 with 52.3 elapsed
				// gives ceil(7.7) = 8, shown as ":08". Past the limit the value goes negative and
				// is clamped to 0, which turns the star red.
				int secondsLeft = (int)Mathf.Ceil( timeLimit - timeElapsed );
				
				if (secondsLeft < 0) {
					secondsLeft = 0;				
				}
				
				// Blue
				if (secondsLeft > 0) {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Red
				else {
					drawStarColorRed = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_RedStar);
				}
				
				string secondsStr = secondsLeft.ToString();
				// Pads single digits to two characters, so 5 shows as "05".
				if (secondsLeft < 10) {
					secondsStr = "0"+secondsLeft;
				}
				
				ChallengeText.SetText( ":" + secondsStr );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
			
			case CritterEscape.ChallengeTypes.Clever:
				// Blue
				if (CritterEscape.EnemiesDefeated == CritterEscape.TotalEnemies) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Grey
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				ChallengeText.SetText( "" + CritterEscape.EnemiesDefeated + " / " + CritterEscape.TotalEnemies  );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
				
			// Complete once sightings reach the enemy count. The displayed value is capped at the
			// total, so 7 sightings against 5 enemies reads "5 / 5".
			case CritterEscape.ChallengeTypes.Showoff:
				// Blue
				if (CritterEscape.TimesSeenByEnemies >= CritterEscape.TotalEnemies) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				// Grey
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				// Clamp To Total Enemies
				int showoff_displayValue = CritterEscape.TimesSeenByEnemies;
				if (showoff_displayValue > CritterEscape.TotalEnemies) {
					showoff_displayValue = CritterEscape.TotalEnemies;
				}
				
				ChallengeText.SetText( "" + showoff_displayValue + " / " + CritterEscape.TotalEnemies  );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				
				break;
			
			case CritterEscape.ChallengeTypes.Training:
				// Blue only when PrologueTacos is 0. The label shows the raw PrologueTacos value
				// after a "c " prefix.
				if (CritterEscape.PrologueTacos == 0) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				ChallengeText.SetText( "c " + CritterEscape.PrologueTacos );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				
				ChallengeStar.ScreenPosition = new Rect( screenW - (ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 10*GUIAtlas.AspectMod.y, ChallengeStar.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeStar.TexturePosition.height * GUIAtlas.AspectMod.y );
				break;
				
			// Bonus and Butterflies blank the name texture, which shrinks the name to zero size.
			// Neither case repositions ChallengeStar, and Butterflies also leaves the star texture
			// unchanged.
			case CritterEscape.ChallengeTypes.Bonus:
				if (CritterEscape.BonusTacosCollected == CritterEscape.BonusTacosTotal) {
					completeChallenge = true;
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				}
				else {
					ChallengeStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_GreyStar);
				}
				
				ChallengeName.TexturePosition = new Rect();
				ChallengeText.SetText( "c " + CritterEscape.BonusTacosCollected + "/" + CritterEscape.BonusTacosTotal );
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				break;
				
			case CritterEscape.ChallengeTypes.Butterflies:
				ChallengeName.TexturePosition = new Rect();
				ChallengeText.SetText( CritterEscape.ButterfliesCollected + " b");
				ChallengeText.SetPosition( new Rect(screenW - (ChallengeText.TotalWidth + 10)*GUIAtlas.AspectMod.x, 18*GUIAtlas.AspectMod.y, 0, 0) );
				break;						
			
			default:
				break;
		}
		
		CritterEscape.ChallengeStarTexture = ChallengeStar.TexturePosition;
		
		// The name ends 10 units left of the star. With the widths above and a 100-wide name it
		// starts at 1024 - (100 + 10 + 60 + 20 + 40) = 794.
		ChallengeName.ScreenPosition = new Rect( screenW - (ChallengeName.TexturePosition.width + 10 + ChallengeText.TotalWidth + 20 + ChallengeStar.TexturePosition.width)*GUIAtlas.AspectMod.x, 32*GUIAtlas.AspectMod.y, ChallengeName.TexturePosition.width * GUIAtlas.AspectMod.x, ChallengeName.TexturePosition.height * GUIAtlas.AspectMod.y );
		// Crystal and present sit at fixed offsets on the left, 130 and 215 base units in and 28
		// down, scaled by AspectMod.
		Crystal.ScreenPosition = new Rect( 130*GUIAtlas.AspectMod.x, 28*GUIAtlas.AspectMod.y, Crystal.TexturePosition.width * GUIAtlas.AspectMod.x, Crystal.TexturePosition.height * GUIAtlas.AspectMod.y );
		Present.ScreenPosition = new Rect( 215*GUIAtlas.AspectMod.x, 28*GUIAtlas.AspectMod.y, Present.TexturePosition.width * GUIAtlas.AspectMod.x, Present.TexturePosition.height * GUIAtlas.AspectMod.y );
		
		// While gameplay runs, the readout stays at 0.85 alpha and the win and fail flashes can
		// fire. Redraw repeats every half second, so the HasCompleted and HasFailed flags make
		// each flash play at most once.
		if (CritterEscape.GameplayActive) {
			ChallengeName.Alpha = 0.85f;
			ChallengeText.SetAlpha(0.85f);
			
			ChallengeStar.Alpha = 0.85f;
			
			if (completeChallenge && !CritterEscape.HasCompletedChallenge) {
				CritterEscape.HasCompletedChallenge = true;
				
				CritterEscape.PlaySound(CritterEscape.sChallengeComplete,Vector3.zero);
				
				AnimStar.Alpha = 1.0f;
				AnimStar.Scale = 1.0f;
				AnimStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_BlueStar);
				// The flash fades alpha from 1 to 0 while scale grows from 1 to 3, both over 0.25
				// s with an ease-in curve.
				SelrolinGUIInterpolation.InterpolateGUI(AnimStar, SelrolinGUIInterpolation.ModTypes.ALPHA, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(1,0,0), new Vector3(0,0,0), 0.25f);
				SelrolinGUIInterpolation.InterpolateGUI(AnimStar, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(1,0,0), new Vector3(3,0,0), 0.25f);
			}
			if (drawStarColorRed && !CritterEscape.HasFailedChallenge) {
				CritterEscape.HasFailedChallenge = true;
				AnimStar.Alpha = 1.0f;
				AnimStar.Scale = 1.0f;
				AnimStar.TexturePosition = new Rect(GUIAtlas.HUDAtlas_GRAPHIC_RedStar);
				SelrolinGUIInterpolation.InterpolateGUI(AnimStar, SelrolinGUIInterpolation.ModTypes.ALPHA, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(1,0,0), new Vector3(0,0,0), 0.25f);
				SelrolinGUIInterpolation.InterpolateGUI(AnimStar, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(1,0,0), new Vector3(3,0,0), 0.25f);
			}
		}
		// Has A Moment Passed?  Time To Fade Out
		else if (DelayCompleted && !FadeOutChallengeText) {
			// Once GameplayActive is false and ReadyDelay's second has passed, the readout fades
			// over 1.5 s. Setting FadeOutChallengeText first makes later Redraw calls return
			// early, so the fade starts only once.
			Debug.Log("Fading out challenge text");
			FadeOutChallengeText = true;
			ChallengeText.AnimateAlpha(0, 1.5f, SelrolinGUIInterpolation.InterpolationTypes.EASEIN);
			SelrolinGUIInterpolation.InterpolateGUI(ChallengeName, SelrolinGUIInterpolation.ModTypes.ALPHA, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(ChallengeName.Alpha,0,0), new Vector3(0,0,0), 1.5f);
			SelrolinGUIInterpolation.InterpolateGUI(ChallengeStar, SelrolinGUIInterpolation.ModTypes.ALPHA, SelrolinGUIInterpolation.InterpolationTypes.EASEIN, new Vector3(ChallengeStar.Alpha,0,0), new Vector3(0,0,0), 1.5f);
		}
		
		// Keeps the flash star on the same rect as the challenge star wherever the layout moved
		// it.
		AnimStar.ScreenPosition = ChallengeStar.ScreenPosition;
		
		// The joystick sprites are refreshed on every Redraw too, not only when input arrives.
		UpdateJoystick();
		UpdateJoystickToggle();
	}
	
	public static void FoundCrystal () {
		// Makes the crystal opaque, then springs its scale from 0 to 1 over one second with an
		// elastic curve.
		Crystal.Alpha = 1.0f;
		SelrolinGUIInterpolation.InterpolateGUI(Crystal, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.ELASTIC, new Vector3(0,0,0), new Vector3(1,0,0), 1.0f);
	}
	
	public static void FoundPresent () {
		// Same pop-in as FoundCrystal, applied to the present.
		Present.Alpha = 1.0f;
		SelrolinGUIInterpolation.InterpolateGUI(Present, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.ELASTIC, new Vector3(0,0,0), new Vector3(1,0,0), 1.0f);
	}
	
	/// <summary>
	/// Centres the ring on DFocus. In Joystick and JoystickFixed this happens only while input is
	/// focused; in the two DPad schemes it always happens. Any other scheme gets a zero-size rect,
	/// which hides the ring. Nothing changes while the HUD is hidden.
	/// </summary>
	public static void UpdateJoystick () {
		if (!HideHudElements) {
			if ((CritterEscape.ControlScheme == CritterEscape.ControlSchemes.JoystickFixed) || (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.Joystick)) {
				if (DFocused) {
					Joystick.ScreenPosition = new Rect( CritterEscape.DFocus.x - ((Joystick.TexturePosition.width * 0.5f)  * GUIAtlas.AspectMod.x), CritterEscape.DFocus.y - ((Joystick.TexturePosition.height * 0.5f) * GUIAtlas.AspectMod.y) , Joystick.TexturePosition.width * GUIAtlas.AspectMod.x , Joystick.TexturePosition.height * GUIAtlas.AspectMod.y);
				}
				else {
					Joystick.ScreenPosition = new Rect( 0, 0, 0, 0);
				}
			}
			else if ((CritterEscape.ControlScheme == CritterEscape.ControlSchemes.DPadLeft) || (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.DPadRight) ) {
				Joystick.ScreenPosition = new Rect( CritterEscape.DFocus.x - ((Joystick.TexturePosition.width * 0.5f)  * GUIAtlas.AspectMod.x), CritterEscape.DFocus.y - ((Joystick.TexturePosition.height * 0.5f) * GUIAtlas.AspectMod.y) , Joystick.TexturePosition.width * GUIAtlas.AspectMod.x , Joystick.TexturePosition.height * GUIAtlas.AspectMod.y);
			}
			else {
				Joystick.ScreenPosition = new Rect( 0, 0, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Places the knob. In JoystickFixed it follows the touch but is held at the ring's edge; in
	/// Joystick it follows the touch freely. Otherwise, or when unfocused, it collapses to a zero
	/// rect.
	/// </summary>
	public static void UpdateJoystickToggle () {
		if (!HideHudElements) {
			if (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.JoystickFixed) {
				if (DFocused) {
					// Compares squared distance with the squared scaled radius, so no square root
					// is needed for the test.
					float sqrMagnitude = (CritterEscape.DFocus - CritterEscape.DTouch).sqrMagnitude;
					if (sqrMagnitude > AdjustedJoystickRadius) {
						// Takes the direction from the touch toward the focus and steps back from
						// DFocus by the radius, which puts the knob on the ring toward the touch.
						// With focus (100,100), touch (300,100) and AspectMod 1, the direction is
						// (-1,0) and the knob centre x is 100 + 80 = 180.
						Vector2 normalized = new Vector2(CritterEscape.DFocus.x - CritterEscape.DTouch.x, CritterEscape.DFocus.y - CritterEscape.DTouch.y).normalized;
						float x = CritterEscape.DFocus.x - (normalized.x * JoystickRadius * GUIAtlas.AspectMod.x);
						float y = CritterEscape.DFocus.y - (normalized.y * JoystickRadius * GUIAtlas.AspectMod.y);
						JoystickToggle.ScreenPosition = new Rect(x - (JoystickToggle.TexturePosition.width * 0.5f) * GUIAtlas.AspectMod.x, y - (JoystickToggle.TexturePosition.height * 0.5f) * GUIAtlas.AspectMod.y, JoystickToggle.TexturePosition.width * GUIAtlas.AspectMod.x, JoystickToggle.TexturePosition.height * GUIAtlas.AspectMod.y);
					} else {
						// Inside the ring, the knob is centred exactly on the touch point.
						JoystickToggle.ScreenPosition = new Rect(CritterEscape.DTouch.x - (JoystickToggle.TexturePosition.width * 0.5f) * GUIAtlas.AspectMod.x, CritterEscape.DTouch.y - (JoystickToggle.TexturePosition.height * 0.5f) * GUIAtlas.AspectMod.y, JoystickToggle.TexturePosition.width * GUIAtlas.AspectMod.x, JoystickToggle.TexturePosition.height * GUIAtlas.AspectMod.y);
					}
				} else {
					JoystickToggle.ScreenPosition = new Rect(0, 0, 0, 0);
				}
			} else if (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.Joystick) {
				if (DFocused) {
					JoystickToggle.ScreenPosition = new Rect(CritterEscape.DTouch.x - (JoystickToggle.TexturePosition.width * 0.5f) * GUIAtlas.AspectMod.x, CritterEscape.DTouch.y - (JoystickToggle.TexturePosition.height * 0.5f) * GUIAtlas.AspectMod.y, JoystickToggle.TexturePosition.width * GUIAtlas.AspectMod.x, JoystickToggle.TexturePosition.height * GUIAtlas.AspectMod.y);
				} else {
					JoystickToggle.ScreenPosition = new Rect(0, 0, 0, 0);
				}
			} else {
				JoystickToggle.ScreenPosition = new Rect(0, 0, 0, 0);
			}
		}
	}
	
	public static void Close () {
		// Clears every pointer, tells Pickup_TacoG the goggles are off, then destroys the
		// registered component. Destroying it also stops its coroutines.
		foreach (HUDPointer pointer in EnemyPointers) {
			pointer.Clear();
		}
		
		Pickup_TacoG.CrystalGogglesDeactivated();
		
		if (Instance != null) {
			Destroy(Instance);
		}
	}
	
	// ----------------------------
	// Initialization
	// ----------------------------
	
	public static HUD Instance;
	
	// Use this for initialization
	void Awake () {
		// Resets per-instance input state before Start.
		LastTouchPosition = new Vector2();
		DTimer = 0;
	}
	
	void Start () {
		// Registers this component as Instance for Close. It then starts the per-frame input loop,
		// the half-second refresh and the one-second ready delay.
		Instance = this;
		LastTouchPosition = new Vector2();
		DTimer = 0;
		StartCoroutine( CoroutineUpdate() );	
		StartCoroutine( CoroutineRefresh() );
		StartCoroutine( ReadyDelay() );
		
		// The goggle glow starts only if the goggles were already active when the HUD started.
		if (CrystalGogglesActive) {
			StartCoroutine( GoggleGlowRoutine() );
		}
	}
	
	/// <summary>
	/// Resumes after each frame has rendered. Input is handled first in each pass, then every enemy
	/// pointer is moved.
	/// </summary>
	IEnumerator CoroutineUpdate () {
		while(true) {
			yield return new WaitForEndOfFrame();
			DoUpdate();
			foreach (HUDPointer p in EnemyPointers) {
				p.UpdatePosition();
			}
		}	
	}
	
	/// <summary>
	/// WaitForSeconds runs on scaled time, so under the near-zero pause timeScale this delay barely
	/// advances.
	/// </summary>
	IEnumerator ReadyDelay () {
		DelayCompleted = false;
		
		yield return new WaitForSeconds(1.0f);
		
		DelayCompleted = true;
	}
	
	void DoUpdate () {
		// Escape opens the pause menu the same way the pause button does. The Menu key skips input
		// for that frame.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			
			CritterEscape.PlaySound(CritterEscape.sClick,Vector3.zero);
			
			// Game time is slowed to almost nothing while the pause menu is shown.
			Time.timeScale = 0.00000000000000001f;
			CritterEscape.GameplayActive = false;
			CritterEscape.DisplayMenu("PauseMenu");
		}
		else if (Input.GetKeyDown(KeyCode.Menu)) {
			return;
		}
		else {
			// Samples Mouse0 for this frame. DoClick compares it with last frame's value, and the
			// current value then becomes last frame's value for the next call.
			mouseDownThisFrame = Input.GetKey(KeyCode.Mouse0);	
			DoClick();
			mouseDownLastFrame = mouseDownThisFrame;
			
			// The fader mirrors CritterEscape.LevelFadeAlpha every frame.
			Fader.Alpha = CritterEscape.LevelFadeAlpha;
		}
	}
	
	public static void ToggleHudDisplay () {
		// The change takes effect at once through Redraw. Showing the HUD again restores the pause
		// button and, during gameplay, the challenge alphas. Joystick alpha returns on the next
		// touch in DoClick.
		Debug.Log("Toggling Hud Visibility");
		HideHudElements = !HideHudElements;
		Redraw(Screen.width, Screen.height);
	}
	
	
	/// <summary>
	/// Keeps the counters, timer and layout current twice a second. Like ReadyDelay, it runs on
	/// scaled time.
	/// </summary>
	IEnumerator CoroutineRefresh () {
		while(true) {
			yield return new WaitForSeconds(0.5f);
			Redraw( Screen.width, Screen.height );
		}	
	}
	
	public void DoClick() {
		// Flips y because Input.mousePosition counts from the bottom of the screen, while the
		// sprite rects count from the top.
		Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		
		// Press edge: records where the press started, stops swipe movement, restarts the timer
		// and focuses input.
		if ((!mouseDownLastFrame) && ( mouseDownThisFrame )) {
			mouseDown.Set(mousePos.x, mousePos.y);
			
			CritterEscape.ContinueMoving = false;
			
			DTimer = 0;
			DFocused = true;
			
			// A press on the pause button still focuses input, but it does not move the joystick
			// centre.
			if (!Pause.ScreenPosition.Contains(mousePos)) {
				if (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.JoystickFixed || CritterEscape.ControlScheme == CritterEscape.ControlSchemes.Joystick) {
					CritterEscape.DFocus = new Vector2(mousePos.x, mousePos.y);
					UpdateJoystick();	
				}
			}
		}
		// Release Mouse Button
		if ((mouseDownLastFrame) && (!mouseDownThisFrame)) {
			mouseUp.Set(mousePos.x, mousePos.y);
			
			// A hold that lasted at least SwipeTime clears swipe movement on release.
			if (DTimer >= SwipeTime) {
				CritterEscape.ContinueMoving = false;
			}
			
			// Pause opens only when both the press and the release fall inside the button, and
			// only while the player is alive and gameplay is running. A release elsewhere ends
			// focus and hides the joystick through zero rects. A release inside the button leaves
			// DFocused unchanged.
			if (Pause.ScreenPosition.Contains(mouseDown) && Pause.ScreenPosition.Contains(mouseUp)) {
				if (CritterEscape.Player.HasDied == false && CritterEscape.GameplayActive && !CritterEscape.GameplayEnded) {
					CritterEscape.PlaySound(CritterEscape.sClick,Vector3.zero);
					
					
					Time.timeScale = 0.00000000000000001f;
					CritterEscape.GameplayActive = false;
					CritterEscape.DisplayMenu("PauseMenu");
				}
			}
			else {
				DFocused = false;
				UpdateJoystick();
				UpdateJoystickToggle();
			}
		}
		
		// Has Timer expired?
		if (CritterEscape.ControlScheme != CritterEscape.ControlSchemes.PathDrawing) {
			// Outside the path-drawing scheme, a touch held past SwipeTime clears swipe movement
			// on every frame.
			if (DFocused && DTimer >= SwipeTime) {
				CritterEscape.ContinueMoving = false;
			}
			
			bool pinching = false;
			// Exactly two touches count as a pinch. A pinch freezes the stick at its centre and
			// hides it.
			if (Input.touchCount == 2) {
				pinching = true;
			} 
			
			if (!Pause.ScreenPosition.Contains(mousePos) && DFocused) {
				if (!pinching) {
					DTimer += Time.deltaTime;
					if (CritterEscape.Setting_SwipeEnabled) {
						if (DTimer < SwipeTime) {
							// Inside the swipe window, moving more than 5 squared units since the
							// last frame (about 2.2 units) sets ContinueMoving.
							if (Math.Abs((LastTouchPosition - mousePos).sqrMagnitude) > 5) {
								CritterEscape.ContinueMoving = true;
							}
						}
					}
					CritterEscape.DTouch = new Vector2(mousePos.x, mousePos.y);
					
					float sqrMagnitude = ( CritterEscape.DTouch - CritterEscape.DFocus ).sqrMagnitude;
					
					if (!HideHudElements) {
						Joystick.Alpha = 0.6f;
						JoystickToggle.Alpha = 0.6f;
					}
					
					// Adjust Middle
					if ((!CritterEscape.Setting_FixedDPad) && sqrMagnitude > AdjAspectDiv) {
						CritterEscape.DFocus -= (CritterEscape.DFocus - CritterEscape.DTouch) * Time.deltaTime;
						UpdateJoystick();
					}
					
					// Strength is the clamped squared distance divided by the cap, rounded up to
					// tenths. With a cap of 6000 and a squared distance of 2500: 0.417, then
					// ceil(4.17) / 10 = 0.5. Any touch at or past the cap gives 1.
					if (sqrMagnitude > AdjAspectDiv) {
						sqrMagnitude = AdjAspectDiv;
					}
					CritterEscape.DMagnitude = (sqrMagnitude / AdjAspectDiv); 
					CritterEscape.DMagnitude = Mathf.Ceil( CritterEscape.DMagnitude * 10.0f ) * 0.1f;
					
					UpdateJoystickToggle();
				}
				else {
					// While pinching, the touch point is snapped to the centre, so the stick
					// reports no offset.
					CritterEscape.DTouch = CritterEscape.DFocus;
					Joystick.Alpha = 0;
					JoystickToggle.Alpha = 0;
				}
			}
			// Remembered for the next frame's swipe test.
			LastTouchPosition = new Vector2(mousePos.x, mousePos.y);		
		}
	}
	
	/// <summary>
	/// Maps lower-case challenge keys and their "Desc" forms to text areas in the HUD atlas.
	/// Unknown keys get an empty Rect, so the sprite draws at zero size.
	/// </summary>
	static Rect GetRectForText (string txt) {
		switch(txt) {
			case "challenge":
				return GUIAtlas.HUDAtlas_TEXT_Challenge;
			case "training":
				return GUIAtlas.HUDAtlas_TEXT_Training;
			case "usethiscrystal":
				return GUIAtlas.HUDAtlas_TEXT_UseThisCrystal;
			case "youareoutofcrystals":
				return GUIAtlas.HUDAtlas_TEXT_YouAreOutOfCrystals;
			case "needmorecrystals":
				return GUIAtlas.HUDAtlas_TEXT_NeedMoreCrystals;
			
			case "sneaky":
				return GUIAtlas.HUDAtlas_TEXT_Sneaky;
			case "sneakyDesc":
				return GUIAtlas.HUDAtlas_TEXT_EscapeWithoutBeingDetected;
			
			case "showoff":
				return GUIAtlas.HUDAtlas_TEXT_Showoff;
			case "showoffDesc":
				return GUIAtlas.HUDAtlas_TEXT_AlertAllCaptorsAndEscape;
				
			case "speedy":
				return GUIAtlas.HUDAtlas_TEXT_Speedy;
			case "speedyDesc":
				return GUIAtlas.HUDAtlas_TEXT_EscapeBeforeTheTimerExpires;
				
			case "risky":
				return GUIAtlas.HUDAtlas_TEXT_Risky;
			case "riskyDesc":
				return GUIAtlas.HUDAtlas_TEXT_EscapeWithoutUsingAnyItems;
				
			case "heroic":
				return GUIAtlas.HUDAtlas_TEXT_Heroic;
			case "heroicDesc":
				return GUIAtlas.HUDAtlas_TEXT_RescueAllCrittersAndEscape;
				
			case "bonus":
				return GUIAtlas.HUDAtlas_TEXT_Bonus;
			case "bonusDesc":
				return GUIAtlas.HUDAtlas_TEXT_Collect_All_The_Crystals;
			case "butterflies":
				return GUIAtlas.HUDAtlas_TEXT_Butterflies;
			case "butterfliesDesc":
				return GUIAtlas.HUDAtlas_TEXT_Collect_The_Butterflies;
			
			case "bully":
				// The bully key maps to the Clobber text area.
				return GUIAtlas.HUDAtlas_TEXT_Clobber;
			case "bullyDesc":
				return GUIAtlas.HUDAtlas_TEXT_KnockOutAllCaptorsAndEscape;
			
			case "greedy":
				return GUIAtlas.HUDAtlas_TEXT_Greedy;
			case "greedyDesc":
				return GUIAtlas.HUDAtlas_TEXT_CollectAllItemsAndEscape;
			
			case "clever":
				return GUIAtlas.HUDAtlas_TEXT_Clever;
			case "cleverDesc":
				return GUIAtlas.HUDAtlas_TEXT_KnockOutAllCaptorsAndEscape;
			
			default:
				return new Rect();
		}
	}
	
	IEnumerator GoggleGlowRoutine () {
		// Fades the goggle overlay in over 0.3 s with an elastic curve. After 0.05 s of scaled
		// time it tells Pickup_TacoG the goggles are on, before the fade has finished.
		SelrolinGUIInterpolation.InterpolateGUI(GoggleOverlay, SelrolinGUIInterpolation.ModTypes.ALPHA, SelrolinGUIInterpolation.InterpolationTypes.ELASTIC, new Vector3(0,0,0), new Vector3(1,0,0), 0.3f);
		yield return new WaitForSeconds(0.05f);
		Pickup_TacoG.CrystalGogglesActivated();
	}
	
}
