/*
 * Drives one gameplay level. On Start it registers itself as the active level script, prepares the
 * camera and fade, and picks which menu to open. It either spawns the player at once through
 * OnLevelLoad or leaves spawning for a later OnLevelLoad. Update handles the HUD and music keys
 * and moves the shared fade alpha toward its target. OnLevelComplete, OnLevelFailed and
 * OnLevelUnload handle end-of-level sound, metrics and the fail count, which SetupLevel reads on
 * the next load to decide on the offer menu. SetupLevel and LoadSounds are virtual, so derived
 * classes can replace them.
 */
using System.Collections;
using UnityEngine;

public class LevelScript : MonoBehaviour
{
    private bool ReadyToFade = false;
    
    private void Start()
    {
        // Hide the menu
        CritterEscape.DisplayMenu("NONE");        
        
        // Assign the global variable
        CritterEscape.ActiveLevelScript = this;

        // SetupLevel runs after ActiveLevelScript is assigned. It may spawn the player through
        // OnLevelLoad, and LoadSounds runs only after that.
        SetupLevel();
        LoadSounds();

        // Fading waits for FadeCountdown, so the screen holds the alpha of 1 set in SetupLevel for
        // half a second.
        StartCoroutine(FadeCountdown());
    }

    private IEnumerator FadeCountdown()
    {
        yield return new WaitForSeconds(0.5f);
        ReadyToFade = true;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            HUD.ToggleHudDisplay();
		}
        
        if (Input.GetKeyDown(KeyCode.M))
        {
            CritterEscape.ToggleMusic();
        }

        // Alpha moves 3 units per second, toward 0 when fading in and toward 1 otherwise, then is
        // clamped. At 60 frames per second each step is about 0.05, so a full fade takes about a
        // third of a second.
        if (ReadyToFade == true)
        {
            if (CritterEscape.LevelFadeIn)
            {
                if (CritterEscape.LevelFadeAlpha > 0)
                {
                    CritterEscape.LevelFadeAlpha -= Time.deltaTime * 3;
                }

                if (CritterEscape.LevelFadeAlpha < 0)
                {
                    CritterEscape.LevelFadeAlpha = 0;
                }
            }
            else
            {
                if (CritterEscape.LevelFadeAlpha < 1)
                {
                    CritterEscape.LevelFadeAlpha += Time.deltaTime * 3;
                }

                if (CritterEscape.LevelFadeAlpha > 1)
                {
                    CritterEscape.LevelFadeAlpha = 1f;
                }
            }
        }
    }

    public virtual void LoadSounds() {}

    public virtual void SetupLevel()
    {
        //Setup Variables used for optimizations
		CritterEscape.SleepDistance = 2700;

		//Make sure the camera is ready
		if (Camera.main.gameObject.GetComponent<CameraController> () == null){
			// CameraController is added only if missing, while SpriteCamera is added each time
			// SetupLevel runs.
			Camera.main.gameObject.AddComponent<CameraController>();
		}
        
        // The start time and a fully opaque fade are set here; Update fades in once ReadyToFade is
        // set.
        CritterEscape.TimeLevelStarted = Time.time;
        Camera.main.gameObject.AddComponent<SpriteCamera>();
        CritterEscape.LevelFadeAlpha = 1;
        CritterEscape.LevelFadeIn = true;

        // After failing a level twice, show a promo offer
        if (CritterEscape.LevelFailCount == 2 && !CritterEscape.HasDisplayedPromoAd)
        {
            // The offer appears only when the fail count is exactly 2 and once per
            // HasDisplayedPromoAd flag. SendMessage calls OnLevelLoad on every component of this
            // GameObject that has it, this one included.
            SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
            CritterEscape.HasDisplayedPromoAd = true;
            CritterEscape.DisplayMenu("PreLevelOfferMenu");
        }
        else
        {
            // Display the HUD
            ChapterData chapterData = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter];

            // Select controller before the first level
            if (chapterData.Index.ToString() == "0")
            {
                // The prologue spawns the player only after control selection has been shown.
                // Otherwise the SelectController menu opens and no player is spawned here.
                if (CritterEscape.HasShownControlSelection)
                {
                    SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
                    CritterEscape.DisplayMenu("PrologueHUD");
                }
                else
                {
                    CritterEscape.DisplayMenu("SelectController");
                }
            }
            else
            {
                SendMessage("OnLevelLoad", SendMessageOptions.DontRequireReceiver);
                CritterEscape.DisplayMenu("HUD");
            }
        }
    }

    /// <summary>
    /// The fail count is reset to 0 when the level being left differs from LastLevelPlayed, and
    /// LastLevelPlayed is updated last.
    /// </summary>
    public void OnLevelUnload()
    {
		// Remove the Mighty Muck skin
		if (CritterEscape.Player.MightyMuckActive && CritterEscape.ActiveHat == "Basic")
        {
            Debug.Log("Removing Mighty Muck theme");
            CritterEscape.Player.MightyMuckActive = false;
            CritterEscape.SetTheme(CritterEscape.Game.LastActiveTheme);
        }

        // Disable the Game Theme
        if (CritterEscape.Game.ActiveTheme != null)
        {
            CritterEscape.Game.ActiveTheme.volume = 0;
        }

        // Clear the alarm state
        if (CritterEscape.Alarmed)
        {
			CritterEscape.Alarmed = false;
			// A string StopCoroutine stops only coroutines this component started under the same
			// name.
			StopCoroutine("AlarmRoutine");
		}

		// Used for triple challenge
        PauseMenu.ResetPurchases();

        // Clear Fail Count
        if (CritterEscape.LastLevelPlayed != CritterEscape.CurrentLevel)
        {
            CritterEscape.LevelFailCount = 0;
        }

        CritterEscape.LastLevelPlayed = CritterEscape.CurrentLevel;
    }

	public void OnLevelLoad()
    {
		CritterEscape.GameplayActive = true;

        ChapterData chapterData = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter];
        GameObject playerObject;
       
        // Chapter index 6 spawns PlayerGHPrefab; every other chapter spawns PlayerPrefab.
        if (chapterData.Index.ToString() == "6")
        {
			playerObject = (GameObject)Instantiate (CritterEscape.PlayerGHPrefab);
		}
        else
        {
			playerObject = (GameObject)Instantiate (CritterEscape.PlayerPrefab);
		}
        
		CritterEscape.Player = playerObject.GetComponent<CEPlayer>();
                
        // The scene needs an object tagged StartPoint. The player is placed one unit above it,
        // facing the same way.
        GameObject startPoint = GameObject.FindGameObjectWithTag("StartPoint");
        playerObject.transform.position = startPoint.transform.position + Vector3.up;
        playerObject.transform.rotation = startPoint.transform.rotation;

        // OnLevelStart is sent after CritterEscape.Player is set, so receivers can reach the new
        // player.
        SendMessage("OnLevelStart", SendMessageOptions.DontRequireReceiver);
        
        CritterEscape.GameplayEnded = false;
        CritterEscape.SetThemeToBase();

        if (CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing)
        {
            CritterEscape.ActiveLineDrawer = this.gameObject.AddComponent<LineDrawer>();
        }
    }

    public void OnLevelComplete()
    {
		// Audio / Animations
        string currentChapter = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter].Index.ToString();
        int currentLevel = CritterEscape.GetAdjustedIndex();

        // Only chapters 1 to 4 play the end-of-level door sound.
        if (currentChapter == "1" ||
            currentChapter == "2" ||
            currentChapter == "3" ||
            currentChapter == "4")
        {
			CritterEscape.PlaySound(CritterEscape.sEndLevelDoor, Vector3.zero);
		}

        if (CritterEscape.Game != null && CritterEscape.Game.ActiveTheme != null)
        {
			CritterEscape.Game.ActiveTheme.volume = 0;
		}

        // Level Completed Metrix        
        ApmetrixCustom.logEvent(2, new string[] { "Played", 
                                    string.Format("{0}-{1}", currentChapter, currentLevel) });

        // Both events share a chapter-level label such as "2-5" for chapter 2, adjusted level 5.
        ApmetrixCustom.logEvent(2, new string[] { "Completed", 
                                    string.Format("{0}-{1}", currentChapter, currentLevel) });

        // Post Achievements
        if (CritterEscape.GetAchievementCount() >= 300 && PreviewLabs.PlayerPrefs.GetInt("AC5") == 0)
        {
            // AC5 is set once, the first time the achievement count reaches 300.
            PreviewLabs.PlayerPrefs.SetInt("AC5", 1);
        }
    }

	
    public void OnLevelFailed()
    {
		// Audio / Animations
		CritterEscape.PlaySound(CritterEscape.sLevelFailed, Vector3.zero);
        
		if (CritterEscape.Game != null && CritterEscape.Game.ActiveTheme != null) {
			CritterEscape.Game.ActiveTheme.volume = 0;
		}
        
		// Level Failed Metrix        
        int currentChapter = CritterEscape.Zones[CritterEscape.CurrentZone].Chapters[CritterEscape.CurrentChapter].Index;
        int currentLevel = CritterEscape.GetAdjustedIndex();

        ApmetrixCustom.logEvent(2, new string[] { "Played",
                                    string.Format("{0}-{1}", currentChapter, currentLevel) });
        // A failure logs Played and Failed, where a completion logs Played and Completed.
        ApmetrixCustom.logEvent(2, new string[] { "Failed",
                                    string.Format("{0}-{1}", currentChapter, currentLevel) });

		// Use fail count to determine if we should show a promo offer on re-entry
		if (CritterEscape.LastLevelPlayed == CritterEscape.CurrentLevel) 
        {
			// The count rises only when LastLevelPlayed already names this level. Example, with
			// each failure followed by OnLevelUnload: the first failure on level 5 after level 4
			// adds nothing, and the unload sets the count to 0 and LastLevelPlayed to 5. The
			// second and third failures raise the count to 1 and then 2, so the next SetupLevel
			// shows the offer menu.
			CritterEscape.LevelFailCount = CritterEscape.LevelFailCount + 1;
		}
    }
}
