using System.Collections;
using UnityEngine;


/// <summary>
/// Plays the cutscene named in CritterEscape.CutsceneToLoad, saves progress flags for story
/// cutscenes, then routes to the next scene based on which movie it was.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    private IEnumerator Start()
    {
        Debug.Log("Loading Cutscene: " + CritterEscape.CutsceneToLoad);
        
        // Hide the Menu
        CritterEscape.DisplayMenu("NONE");

        // Set saves
        if (CritterEscape.IsMediaCutscene == false)
        {
            // Story cutscene names are matched as exact strings, so a renamed movie file skips
            // both the save flag and the routing below.
            if (CritterEscape.CutsceneToLoad == "CritterEscape_Intro.mp4")
            {
                PreviewLabs.PlayerPrefs.SetInt("MC1", 1);
            }

            // The outro name carries the current language, so the flag is only set when the
            // language matches the movie that was loaded.
            if (CritterEscape.CutsceneToLoad == "CritterEscape_Outro_" + CritterEscape.CurrentLanguage + ".mp4")
            {
                PreviewLabs.PlayerPrefs.SetInt("MC12", 1);
            }

            // Save progress on ALL Cutscenes
            CritterEscape.SaveGameData();
        }

        // Wait a moment for the music to fade out
        yield return null;
        yield return null;

        // Play The Movie
        // Do not make this a coroutine!  It needs to be a direct call that will block!
        if (CritterEscape.IsMediaCutscene)
        {
            // Media cutscenes can be skipped by touch; story cutscenes use Hidden controls so they
            // cannot be cancelled.
            Handheld.PlayFullScreenMovie(CritterEscape.CutsceneToLoad, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        }
        else
        {
            Handheld.PlayFullScreenMovie(CritterEscape.CutsceneToLoad, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        }

        // Wait for a moment to finish filesystem
        yield return null;
        yield return null;

        // Called directly once playback returns, since PlayFullScreenMovie blocks until the movie
        // ends.
        MovieFinishedPlaying();
    }

    private IEnumerator PlayMovieTexture()
    {
        yield return null;
    }

    public void MovieFinishedPlaying()
    {
        Debug.Log("Movie Finished Playing");

        // The media flag is cleared before leaving so the next cutscene is treated as a story
        // cutscene unless set again.
        if (CritterEscape.IsMediaCutscene == true)
        {
            // Return to the Media Menu, we were just viewing a media cutscene
            CritterEscape.IsMediaCutscene = false;
            CritterEscape.DefaultMenu = "MediaMenu";
            Application.LoadLevel("MainMenu");
        }
        else
        {
            if (CritterEscape.CutsceneToLoad == "CritterEscape_Intro.mp4")
            {
                // Continue to Hub World 0 - Prolgoge
                HelpScreen.IsFirstPlay = false;
                CritterEscape.CurrentChapter = 0;
                CritterEscape.ReturnToChapterSelect();
            }
            else if (CritterEscape.CutsceneToLoad == "CritterEscape_Outro_" + CritterEscape.CurrentLanguage + ".mp4")
            {
                Debug.Log("Calling Level Completed for: CritterEscape_Outro.mp4");
                CritterEscape.LevelFadeAlpha = 1;
                CritterEscape.LevelCompleted();
            }
            else
            {
                // If for some reason none of the above worked, go back to the start menu
                Debug.Log("Defaulting to start menu.");
                // Any movie name that matches neither story cutscene lands here.
                CritterEscape.ReturnToStartMenu();
            }
        }

    }
}
