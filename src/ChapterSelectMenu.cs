/*
 * Drives the chapter select screen. OnAwake publishes the static instance and fills in the star
 * total and the Grassy Hill lock state from Player. Start sets the theme and restores the scroll
 * page saved under "csmp", and OnDestroy writes the current target page back. Button handlers
 * share isReady, so once a tap is accepted later taps are ignored; each sets Player.CurrentChapter
 * before loading the level select scene or a level directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChapterSelectMenu : BaseMenu
{
    /// <summary>
    /// Assigned in OnAwake so chapter cards can reach this menu and toggle isReady during an unlock
    /// animation.
    /// </summary>
    public static ChapterSelectMenu instance = null;

    public HorizontalScrollSnap controller = null;

    public GameObject GrassyHill_Locked = null;
    public GameObject GrassyHill_Item1_Owned = null;
    public GameObject GrassyHill_Item2_Owned = null;
    public GameObject GrassyHill_Item3_Owned = null;
    public Text GrassyHill_Butterflies = null;

    public Text TotalStarsCollected = null;

    /// <summary>
    /// Stays false until Start has initialized the scroll controller; public so purchase handling
    /// can block taps while a chapter unlocks.
    /// </summary>
    public bool isReady = false;

    public ChapterSelectMenu()
    {

    }

    protected override void OnAwake()
    {
        instance = this;

        TotalStarsCollected.text = string.Format("{0} / {1}", Player.StarsCollected, Player.StarsAvailable);

        // The overlay stays shown unless items 1, 2 and 3 are all owned; owning only 1 and 3 keeps
        // it active and shows just those two owned markers. The branch below tests
        // activeInHierarchy, so it also depends on the parent objects being active.
        GrassyHill_Locked.SetActive(!Player.HasItem(1) || !Player.HasItem(2) || !Player.HasItem(3));
        if (GrassyHill_Locked.activeInHierarchy)
        {
            GrassyHill_Item1_Owned.SetActive(Player.HasItem(1));
            GrassyHill_Item2_Owned.SetActive(Player.HasItem(2));
            GrassyHill_Item3_Owned.SetActive(Player.HasItem(3));
        }
        else
        {
            GrassyHill_Butterflies.text = Player.Data.TotalButterfliesCollected.ToString();
        }
    }

    void Start()
    {
        CritterEscape.SetThemeToMain();

        // Page 1 is the default on first run; StartPage is assigned before Initialize so the
        // controller opens on it.
        controller.StartPage = PlayerPrefs.GetInt("csmp", 1);
        controller.Initialize();

        isReady = true;
    }

    void OnDestroy()
    {
        // Saving TargetPage makes a return to this scene reopen the page last scrolled to.
        PlayerPrefs.SetInt("csmp", controller.TargetPage);
        PlayerPrefs.Save();
    }

    public void OnButtonTapped_Back()
    {
        if (isReady == false)
            return;

        isReady = false;

        SceneManager.LoadScene("UI_Main");
    }

    public void OnButtonTapped_Facebook()
    {
        Application.OpenURL("http://www.game-site.example/facebook.php");
    }


    public void OnButtonTapped_Prologue()
    {
        if (isReady == false)
            return;

        isReady = false;

        // Chapter 0 is the prologue; its level counter is reset to 1 before loading
        // Player.CurrentLevel.
        Player.CurrentChapter = 0;

        CritterEscape.CurrentPrologueLevel = 1;
        CritterEscape.LoadLevel(Player.CurrentLevel);

        // Destroying the menu here also runs OnDestroy, so the scroll page is saved.
        Destroy(gameObject);
    }

    public void OnButtonTapped_Chapter1()
    {
        if (isReady == false)
            return;

        // A locked chapter 1 returns before isReady is cleared, so other buttons still respond.
        if (Player.ChapterUnlocked(1) == false)
            return;

        isReady = false;

        Player.CurrentChapter = 1;

        SceneManager.LoadScene("UI_LevelSelect");
    }

    public void OnButtonTapped_Chapter2()
    {
        if (isReady == false)
            return;

        isReady = false;

        Player.CurrentChapter = 2;

        SceneManager.LoadScene("UI_LevelSelect");
    }

    public void OnButtonTapped_Chapter3()
    {
        if (isReady == false)
            return;

        isReady = false;

        Player.CurrentChapter = 3;

        SceneManager.LoadScene("UI_LevelSelect");
    }

    public void OnButtonTapped_Bonus()
    {
        if (isReady == false)
            return;

        isReady = false;

        Player.CurrentChapter = 5;

        SceneManager.LoadScene("UI_LevelSelect");
   }

    public void OnButtonTapped_GrassyHill()
    {
        if (isReady == false)
            return;
        
        // With AllLevelsArePlayable set, the item check is skipped and chapter 6 opens even while
        // its lock overlay shows.
        if (CritterEscape.AllLevelsArePlayable == false)
        {
            if (Player.HasItem(1) == false || Player.HasItem(2) == false || Player.HasItem(3) == false)
                return;
        }

        isReady = false;

        Player.CurrentChapter = 6;

        CritterEscape.LoadLevel(Player.CurrentLevel);

        Destroy(gameObject);
    }
}
