/*
 * Plays one full-screen comic as a timed animation, then waits for a tap before closing. Show is
 * the entry point. It stores the comic id and the dismissal callback in static fields, starts the
 * comic theme if none is playing, and instantiates the menu prefab. The new object then reads
 * those statics in OnAwake, and Start runs the fade-in, the per-comic animation and the tap
 * prompt. After the first tap, Exit fades everything out, marks the comic as seen in PlayerPrefs,
 * runs the callback and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;
using System.Collections;

/// <summary>
/// Visibility is driven by alpha tweens on each graphic. The camera-like pan and zoom is done by
/// moving and scaling Container, which presumably holds the Comic image.
/// </summary>
public class ComicMenu : BaseMenu {
    public RectTransform Container;
    public RawImage Comic;
    public Image Background;
    public Image Bar_Top, Bar_Bottom;
    public Text TapToContinue;

    /// <summary>
    /// Becomes true only after the tap prompt has finished appearing. OnTapped clears it so Exit
    /// can start just once.
    /// </summary>
    bool isReady;

    /// <summary>
    /// Static because Show runs before the instance exists. It is not reset after Exit, so it keeps
    /// the last shown id.
    /// </summary>
    static int cachedId;
    static System.Action onDismissed;

    /// <summary>
    /// Set in OnAwake. Show refuses to start a second comic while this compares non-null.
    /// </summary>
    static ComicMenu instance;

    /// <summary>
    /// Precondition: no other comic is on screen, otherwise the call is logged and ignored. In that
    /// case no callback runs.
    /// </summary>
    public static void Show(int comicId, bool skippable = false, System.Action onDismissedHandler = null)
    {
        if (instance != null)
        {
            Debug.LogFormat("Cannot display a new comic until old comic completes");
            return;
        }
        //If it's skippable and we've already checked it, skip over.
        if (skippable && PlayerPrefs.HasKey("cm" + comicId))
        {
            if (onDismissedHandler != null)
                onDismissedHandler();
            
            return;
        }
        // These must be set before Instantiate below, because the new object reads cachedId and
        // onDismissed rather than taking parameters.
        onDismissed = onDismissedHandler;
        cachedId = comicId;
        // A theme that is already playing is left as it is, so the comic theme only starts from
        // silence.
        if (!CritterEscape.ActiveTheme.isPlaying)
        {
            CritterEscape.SetTheme(ResourceManager.GetAudioClip("ce_motion_comics_theme"));
            CritterEscape.ActiveTheme.Play();
        }
       
        Instantiate(Resources.Load<GameObject>("UI/ComicMenu"));
    }

    protected override void OnAwake ()
    {
        instance = this;

        // A value of 0 or less means no Show has set an id, for example when the prefab is opened
        // directly. testId, which defaults to 1, is used instead.
        if (cachedId <= 0)
        {
            cachedId = testId;  
        }
        // The texture path is built from the id, so comic 3 loads "Comics/comic_3". Only case 2 of
        // ExecuteComicRoutine changes the texture later.
        Comic.texture = Resources.Load<Texture2D>(string.Format("Comics/comic_{0}", cachedId));

        // All graphics start invisible. Start fades in the background and shows the bars, each
        // comic case fades in Comic, and the prompt appears last.
        Background.SetAlpha(0);
        Bar_Top.SetAlpha(0);
        Bar_Bottom.SetAlpha(0);
        Comic.SetAlpha(0);
        TapToContinue.SetAlpha(0);
    }

    /// <summary>
    /// Runs the whole intro in order. Background fade (1s), then bars shown at once, then the comic
    /// routine to its end, then the prompt pop. Taps count only after all of that.
    /// </summary>
    IEnumerator Start ()
    {

        LeanTween.alpha(Background.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(1f);
        Bar_Top.SetAlpha(1);
        Bar_Bottom.SetAlpha(1);

        // Yielding the nested coroutine makes Start wait until the chosen comic's timeline
        // returns. Tweens with longer durations may still be moving when the prompt appears.
        yield return StartCoroutine(ExecuteComicRoutine());

        LeanTween.alpha(TapToContinue.gameObject, 1f, 0.5f).setEase(LeanTweenType.easeOutQuad);
        // The prompt scales up from zero with an elastic ease while fading in over the same 0.5s.
        LeanTween.scale(TapToContinue.gameObject, Vector3.one, 0.5f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutElastic);

        // The wait matches the prompt tweens, so taps are ignored until the prompt is fully shown.
        yield return new WaitForSeconds(0.5f);
        isReady = true;
    }

    /// <summary>
    /// The fades overlap on a fixed timeline. The prompt shrinks over 0.25s, the comic starts
    /// fading at 0.15s, the background and bars at 0.65s, and everything is gone at about 1.15s.
    /// Only then are the seen flag, callback and Destroy applied.
    /// </summary>
    IEnumerator Exit ()
    {
        LeanTween.alpha(TapToContinue.gameObject, 0, 0.25f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.scale(TapToContinue.gameObject, Vector3.zero, 0.25f).setFrom(Vector3.one).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.15f);
        LeanTween.alpha(Comic.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.5f);
        LeanTween.alpha(Background.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(Bar_Top.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(Bar_Bottom.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.5f);
        // Show tests only whether the key exists, so the stored value 1 itself is not read there.
        PlayerPrefs.SetInt("cm" + cachedId, 1);
        // The callback runs before Destroy, while this object and the statics still hold this
        // comic. The instance field is never cleared, so any later Show call
        // depends on the destroyed object comparing equal to null.
        if (onDismissed != null)
            onDismissed();
        Destroy(gameObject);
    }

    /// <summary>
    /// Ignored until Start has set isReady. Clearing the flag first means repeated taps during Exit
    /// do nothing.
    /// </summary>
    public void OnTapped ()
    {
        if (!isReady)
            return;
        isReady = false;
        StartCoroutine(Exit());
    }

    /// <summary>
    /// Only used by OnAwake as the fallback id when cachedId is not positive.
    /// </summary>
    public int testId = 1;

    /// <summary>
    /// Picks a hard-coded timeline by cachedId. Each case sets a starting pose for Container, fades
    /// Comic in, and chains pan, zoom and shake tweens with sounds timed by WaitForSeconds. The
    /// coroutine returns when the last wait ends, so the sum of a case's waits sets how long the
    /// comic runs before the prompt.
    /// </summary>
    IEnumerator ExecuteComicRoutine()
    {
        // Declared outside the switch so several cases can assign them. Each case loads a clip
        // before playing it.
        AudioClip step1, step2, huh, bling;
        AudioClip stepGuard1, stepGuard2, botDeath, lasers;
        AudioClip stepBig1, stepBig2, bust;
        switch (cachedId)
        {
            // Twelve shakes 0.25s apart (3s in all) match the 3s zoom from 1.9 toward 1.63. Guard
            // steps and laser sounds are spread across them. The case takes 5s before returning.
            case 8:
                Container.localPosition = new Vector3(540f, 0, 0f);
                Container.localScale = Vector3.one * 1.9f;

                lasers = (AudioClip)Resources.Load("Sounds/lasergriddeath");
                stepGuard1 = (AudioClip)Resources.Load("Sounds/guardamaton_footsteps1");
                stepGuard2 = (AudioClip)Resources.Load("Sounds/guardamaton_footsteps2");
                botDeath = (AudioClip)Resources.Load("Sounds/guardamaton_death");


                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.63f, 3).setEase(LeanTweenType.easeOutQuad);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);

                CritterEscape.PlaySound(stepGuard2, 0.8f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(lasers, 0.8f);


                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(stepGuard2, 0.8f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(lasers, 0.8f);


                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);

                CritterEscape.PlaySound(botDeath, 0.8f);
                CritterEscape.PlaySound(stepGuard1, 0.6f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(lasers, 0.8f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);


                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(stepGuard1, 0.8f);

                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);
                CritterEscape.PlaySound(lasers, 0.8f);


                yield return new WaitForSeconds(0.25f);
                LeanTween.shakePosition(Container.gameObject, 3, 0.25f);

                yield return new WaitForSeconds(0.25f);
                // Pulls back to the centre at 1.1 scale, then eases to 1 over 3s, of which only 1s
                // elapses before the case ends.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 1f).setEase(LeanTweenType.easeOutBack);
                LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 1f).setEase(LeanTweenType.easeOutBack);

                yield return new WaitForSeconds(1f);
                LeanTween.scale(Container.gameObject, Vector3.one, 3).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(0.5f);
                // Switches to a different music loop 1.5s after the shaking stops, while the comic
                // is still on screen.
                CritterEscape.SetTheme(ResourceManager.GetAudioClip("mightymuck_loop"));

                yield return new WaitForSeconds(0.5f);
                break;
            // Unlike the other cases, it waits 0.5s before the fade-in starts. The total is 5s.
            case 7:
                Container.localScale = Vector3.one * 1.8f;
                Container.localPosition = new Vector3(540, 129, 0f);

                var whip = (AudioClip)Resources.Load("Sounds/whip");
                var toonfx = (AudioClip)Resources.Load("Sounds/cartoon_sfx");

                yield return new WaitForSeconds(0.5f);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.6f, 2).setEase(LeanTweenType.easeInOutQuad);
                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(toonfx, 0.4f);
                yield return new WaitForSeconds(1.5f);
                CritterEscape.PlaySound(whip, 0.9f);
                // The elastic swing to x -150 coincides with the whip sound. The drift to -105
                // that follows runs 3s, but only 1s passes before the case returns.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.2f, 1).setEase(LeanTweenType.easeInOutElastic);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-150, 0, 0), 1f).setEase(LeanTweenType.easeInOutElastic);
                yield return new WaitForSeconds(1.5f);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-105, 0, 0), 3f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 3).setEase(LeanTweenType.easeOutQuad);
                yield return new WaitForSeconds(1f);

                break;
            // Starts zoomed to 2.4 at the right edge and drifts left during a 3s fade-in. Three
            // footsteps follow, 0.5s apart.
            case 6:
                Container.localPosition = new Vector3(1350f, -300f, 0f);
                Container.localScale = Vector3.one * 2.4f;

                LeanTween.alpha(Comic.gameObject, 1f, 3f).setEase(LeanTweenType.easeInQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(1200f, -300, 0), 3f).setEase(LeanTweenType.easeInQuad);

                step1 = (AudioClip)Resources.Load("Sounds/guard_footsteps1");
                step2 = (AudioClip)Resources.Load("Sounds/guard_footsteps2");
                huh = (AudioClip)Resources.Load("Sounds/guard_loses_critter2");

                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(step1, 0.8f);

                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(step2, 0.8f);


                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(step1, 0.8f);

                yield return new WaitForSeconds(0.5f);
                // The zoom to 1.4 toward x 300 lasts 1.5s. The "huh" clip plays 0.3s into it. The
                // case ends 5.8s after it began.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.4f, 1.5f).setEase(LeanTweenType.easeInQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(300f, 0, 0), 1.5f).setEase(LeanTweenType.easeInQuad);

                yield return new WaitForSeconds(0.3f);
                CritterEscape.PlaySound(huh, 0.6f);

                yield return new WaitForSeconds(1.5f);

                LeanTween.scale(Container.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeInBack);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-9, 0, 0), 1f).setEase(LeanTweenType.easeInQuad);

                yield return new WaitForSeconds(2f);
                break;

            // The 5s zoom from 2.1 toward 1.8 keeps running through the cage sound, guard lines
            // and two shakes.
            case 5:
                Container.localPosition = new Vector3(720f, -150f, 0f);
                Container.localScale = Vector3.one * 2.1f;

                LeanTween.alpha(Comic.gameObject, 1f, 2f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.8f, 5f).setEase(LeanTweenType.easeInQuad);

                var cage = (AudioClip)Resources.Load("Sounds/cage_open");
                var guard1 = (AudioClip)Resources.Load("Sounds/guard_flavor7");
                var guard2 = (AudioClip)Resources.Load("Sounds/guard_flavor2");
                bling = (AudioClip)Resources.Load("Sounds/ce_triforce_get");

                CritterEscape.PlaySound(cage, 0.8f);

                yield return new WaitForSeconds(0.25f);
                CritterEscape.PlaySound(guard1, 0.8f);

                yield return new WaitForSeconds(1.75f);
                LeanTween.shakePosition(Container.gameObject, 8, 0.5f);


                yield return new WaitForSeconds(1f);
                CritterEscape.PlaySound(guard2, 0.8f);
                LeanTween.shakePosition(Container.gameObject, 8, 0.5f);

                yield return new WaitForSeconds(2f);
                // At 5s a fast 0.5s snap to x -450 happens, with the bling sound 0.15s in. A 2s
                // settle to x -100 follows. The case totals 8s.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeOutQuint);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-450, -90, 0), 0.5f).setEase(LeanTweenType.easeOutQuint);

                yield return new WaitForSeconds(0.15f);
                CritterEscape.PlaySound(bling, 0.8f);

                yield return new WaitForSeconds(0.85f);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.1f, 2f).setEase(LeanTweenType.easeOutQuint);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-100, 0, 0), 2f).setEase(LeanTweenType.easeOutQuint);

                yield return new WaitForSeconds(2f);
                break;

            // A 4s pan with no ease and a snap to the centre at 1.05 are followed by the theme
            // change at 4.5s.
            case 4:
                Container.localPosition = new Vector3(500f, -180f, 0f);
                Container.localScale = Vector3.one * 1.8f;

                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.5f, 4f);

                yield return new WaitForSeconds(4f);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.05f, 0.5f).setEase(LeanTweenType.easeInQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 0.5f).setEase(LeanTweenType.easeInQuad);
                yield return new WaitForSeconds(0.5f);

                CritterEscape.SetTheme(ResourceManager.GetAudioClip("transitiontheme"));


                // A short 0.5s punch-in to x -360 and 1.4 scale, then a 3s return to the identity
                // pose. Only 1s of that return passes before the case ends, 6.5s in.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.4f, 0.5f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-360, 0, 0), 0.5f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1);

                LeanTween.scale(Container.gameObject, Vector3.one, 3f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 3f).setEase(LeanTweenType.easeOutQuad);


                yield return new WaitForSeconds(1f);
                break;

            // X moves to -1511 over 10s while Y ping-pongs toward -522 with an in-out ease, so the
            // view sweeps in a wave. The ooze sound plays at 2s, 5s and 8s.
            case 3:
                Container.localPosition = new Vector3(1400f, -422, 0f);
                Container.localScale = Vector3.one * 2.4f;
                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                LeanTween.moveLocalX(Container.gameObject, -1511f, 10f);
                LeanTween.moveLocalY(Container.gameObject, -522f, 2.5f).setEase(LeanTweenType.easeInOutQuad).setLoopCount(4).setLoopPingPong();

                var ooze = (AudioClip)Resources.Load("Sounds/ce_bubbly_death");
                var scream = (AudioClip)Resources.Load("Sounds/ce_scream");

                yield return new WaitForSeconds(2f);

                CritterEscape.PlaySound(ooze, 1f);
                yield return new WaitForSeconds(3f);
                CritterEscape.PlaySound(ooze, 1f);
                yield return new WaitForSeconds(3f);
                CritterEscape.PlaySound(ooze, 1f);
                yield return new WaitForSeconds(1f);

                // Fades out at 9s. The pose jump at 10.5s happens while Comic is fully
                // transparent, after the 10s X tween has ended.
                LeanTween.alpha(Comic.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1.5f);
                Container.localPosition = new Vector3(0f, 326f, 0f);
                Container.localScale = Vector3.one * 2.3f;
                // Waits one frame between setting the new pose and starting the second fade-in.
                yield return null;
                LeanTween.alpha(Comic.gameObject, 1f, 2f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 2.5f, 2f).setEase(LeanTweenType.easeOutQuad);
                yield return new WaitForSeconds(1f);
                CritterEscape.PlaySound(scream, 0.6f);
                yield return new WaitForSeconds(1f);
                // Two quick easeInBack moves pull back to the full image. The first goes to 1.64
                // scale, and the second to scale 1 at the origin.
                LeanTween.scale(Container.gameObject, Vector3.one * 1.64f, 0.35f).setEase(LeanTweenType.easeInBack);
                LeanTween.moveLocal(Container.gameObject, new Vector3(0, 231, 0), 0.35f).setEase(LeanTweenType.easeInBack);

                yield return new WaitForSeconds(0.35f);
                LeanTween.scale(Container.gameObject, Vector3.one * 1f, 0.25f).setEase(LeanTweenType.easeInBack);
                LeanTween.moveLocal(Container.gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeInBack);

                yield return new WaitForSeconds(2f);
                break;

            // Begins at the largest zoom (3x). It zooms out over 4.5s to 1.8 at x 450, y -105.
            case 2:
                Container.localPosition = new Vector3(1950f, -480f, 0f);
                Container.localScale = Vector3.one * 3f;
                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.8f, 4.5f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(450, -105, 0), 4.5f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(4.5f);

                LeanTween.scale(Container.gameObject, Vector3.one * 1.2f, 0.9f).setEase(LeanTweenType.easeOutBack);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-150, -30, 0), 0.6f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1.5f);
                // The texture swaps with no fade. Later images come from fixed paths, not from
                // cachedId.
                Comic.texture = Resources.Load<Texture2D>("Comics/comic_2_2");
                bust = (AudioClip)Resources.Load("Sounds/ce_bust_through_wall");
                stepBig1 = (AudioClip)Resources.Load("Sounds/bigfootstep1");
                stepBig2 = (AudioClip)Resources.Load("Sounds/bigfootstep2");
                CritterEscape.PlaySound(bust, 0.8f);
                LeanTween.shakePosition(Container.gameObject, 20, 2.5f);

                yield return new WaitForSeconds(1f);
                Comic.texture = Resources.Load<Texture2D>("Comics/comic_2_3");

                CritterEscape.PlaySound(stepBig2, 0.75f);

                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig1, 0.75f);

                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig2, 0.75f);
                yield return new WaitForSeconds(0.5f);

                // The 5s zoom to 2.4 starts 8.5s in. The case returns at 11s, so 2.5s of it
                // continue under the prompt.
                LeanTween.scale(Container.gameObject, Vector3.one * 2.4f, 5).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-900, -210, 0), 5f).setEase(LeanTweenType.easeOutQuad);

                // Footstep volumes fall from 0.75 to 0.5, 0.25 and 0.1 while the zoom runs.
                CritterEscape.PlaySound(stepBig1, 0.5f);

                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig2, 0.5f);
                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig1, 0.25f);
                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig2, 0.25f);
                yield return new WaitForSeconds(0.5f);
                CritterEscape.PlaySound(stepBig1, 0.1f);

                yield return new WaitForSeconds(0.5f);
                break;

            // Any id without its own case, such as 0 or 9, plays comic 1's camera path. The
            // texture loaded in OnAwake is still comic_{id}.
            default:
            case 1:
                Container.localPosition = new Vector3(-600, -210, 0);
                Container.localScale = Vector3.one * 1.6f;

                LeanTween.alpha(Comic.gameObject, 1f, 1f).setEase(LeanTweenType.easeInQuad);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.9f, 3f);
                LeanTween.moveLocal(Container.gameObject, new Vector3(-510, -300, 0), 3f);

                yield return new WaitForSeconds(3f);
                LeanTween.scale(Container.gameObject, Vector3.one * 1.66f, 1.5f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(450, 0, 0), 1.5f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1.8f);
                // Settles to the identity pose over 4.5s, but the case returns after 1s, 5.8s
                // after it began.
                LeanTween.scale(Container.gameObject, Vector3.one, 4.5f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocal(Container.gameObject, new Vector3(0, 0, 0), 4.5f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1f);
                break;
            
        }
        // One extra frame passes after every case before Start reveals the prompt.
        yield return null;
    }
}
