/*
 * Drives the title menu. A gear button fans three buttons (Info, Media, Settings) out from a
 * shared centre and back again, and the other buttons load scenes or open a settings modal.
 * isReady guards the scene-changing buttons so only the first tap counts, while gearReady blocks
 * gear taps until the fan tween ends. The PlayerPrefs "gear" flag, set on the first gear tap,
 * hides the pulsing exclamation mark permanently.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : BaseMenu
{
    public Transform Button_Info;
    public Transform Button_Media;
    public Transform Button_Settings;
    public Transform Button_Costumes;
    public Transform Button_Selrolin;
    public Transform Button_Gear;
    public Transform Button_Play;
    public Transform Image_Exclamation;

    /// <summary>
    /// Cleared while the fan tween runs, and set again when the Settings button's tween completes.
    /// </summary>
    private bool gearReady;
    /// <summary>
    /// True while the three buttons are fanned out.
    /// </summary>
    private bool gearOpened;

    private bool isReady;
    protected override void OnAwake()
    {
        // Collapsed state: all three buttons sit at the centre at half size, the same state the
        // closing tween returns them to.
        Button_Info.localPosition = Vector3.zero;
        Button_Media.localPosition = Vector3.zero;
        Button_Settings.localPosition = Vector3.zero;

        Button_Info.localScale = Vector3.one * 0.5f;
        Button_Media.localScale = Vector3.one * 0.5f;
        Button_Settings.localScale = Vector3.one * 0.5f;

        Image_Exclamation.gameObject.SetActive(PlayerPrefs.GetInt("gear", 0) != 1);
    }

    private void Start()
    {
        gearReady = true;
        isReady = true;
        
        if (PlayerPrefs.GetInt("gear", 0) != 1)
        {
            // The pulse runs only when the hint is shown. The loop ends once the image is
            // inactive.
            StartCoroutine(ShakeExclamation());
        }
    }

    private IEnumerator ShakeExclamation()
    {
        // Checked every two seconds, so the loop stops by itself after a gear tap hides the image.
        while (Image_Exclamation.gameObject.activeInHierarchy)
        {
            LeanTween.punchScale(Image_Exclamation.gameObject, 0.5f, 1f);
            yield return new WaitForSeconds(2f);
        }
    }

    public void OnButtonTapped_Play()
    {
        if (!isReady) return;
        isReady = false;

        // Until level 0 is completed, Play shows the intro movie and then loads the prologue
        // level. After that it opens chapter select.
        if (!Player.LevelCompleted(0))
        {
            MoviePlayer.Play("intro.mp4", () =>
            {
                CritterEscape.CurrentPrologueLevel = 1;
                Player.CurrentChapter = 0;
                CritterEscape.LoadLevel(Player.CurrentLevel);
            }, false);
            // The menu is destroyed right away. The movie callback uses only static state, so it
            // doesn't depend on this object.
            Destroy(gameObject);
        }
        else
        {
            SceneManager.LoadScene("UI_ChapterSelect");
        }
    }

    public void OnButtonTapped_Gear()
    {
        if (!gearReady) return;
        Image_Exclamation.gameObject.SetActive(false);
        gearReady = false;
        PlayerPrefs.SetInt("gear", 1);
        PlayerPrefs.Save();
        LeanTween.punchScale(Button_Gear.gameObject, 0.5f, 1);

        // Each tween picks its target from the state before the flip at the end. When closed, the
        // buttons grow to full size and move 270 units out (Info left, Media right, Settings
        // down). When open, they shrink back to half size at the centre.
        LeanTween.scale(Button_Info.gameObject, gearOpened ? Vector3.one * 0.5f : Vector3.one, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack);
        LeanTween.scale(Button_Media.gameObject, gearOpened ? Vector3.one * 0.5f : Vector3.one, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack);
        LeanTween.scale(Button_Settings.gameObject, gearOpened ? Vector3.one * 0.5f : Vector3.one, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack);

        LeanTween.moveLocalX(Button_Info.gameObject, gearOpened ? 0f : -270f, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack);
        LeanTween.moveLocalX(Button_Media.gameObject, gearOpened ? 0f : 270f, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack);
        // All the tweens last 0.25 s, so the completion of this one re-enables the gear.
        LeanTween.moveLocalY(Button_Settings.gameObject, gearOpened ? 0f : -270f, 0.25f).setEase(gearOpened ? LeanTweenType.easeInBack : LeanTweenType.easeOutBack).setOnComplete(() => 
        {
            gearReady = true;
        });

        gearOpened = !gearOpened;
    }

    public void OnButtonTapped_Background()
    {
        // A background tap only closes an open fan and is ignored while the fan is closed.
        if (!gearOpened) return;
        OnButtonTapped_Gear();
    }

    public void OnButtonTapped_Info()
    {
        if (!isReady) return;
        isReady = false;
        SceneManager.LoadScene("UI_About");
    }

    public void OnButtonTapped_Media()
    {
        if (!isReady) return;
        isReady = false;
        SceneManager.LoadScene("UI_Media");
    }

    public void OnButtonTapped_Settings()
    {
        if (!isReady) return;
        isReady = false;
        // isReady is restored only when the modal calls back on close.
        Modal_Settings.Show(() =>
        {
            isReady = true;
        });
    }

    public void OnButtonTapped_Costumes()
    {
        if (!isReady) return;
        isReady = false;
        SceneManager.LoadScene("UI_Costumes");
    }
    
    public void OnButtonTapped_Selrolin()
    {
        if (!isReady) return;
        // Opens an external page without clearing isReady.
        Application.OpenURL("http://www.studio.example/");
    }
}
