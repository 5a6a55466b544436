using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Owner of the media gallery screen (scene UI_Media); its tiles are MediaMenuItem children.
/// </summary>
public class MediaMenu : BaseMenu
{
    private static MediaMenu instance;

    protected override void OnAwake()
    {
        instance = this;
    }

    public void OnButtonTapped_Back()
    {
        SceneManager.LoadScene("UI_Main");
    }

    /// <summary>
    /// Wired before each tile's own handler: while a tile's video, comic or locked nudge runs, the
    /// gallery takes no other tap.
    /// </summary>
    public void DisableTaps()
    {
        foreach (Button button in GetComponentsInChildren<Button>(true))
            button.interactable = false;
    }

    /// <summary>
    /// Called by a tile when its video or comic has finished (or its locked nudge is over):
    /// every button of the gallery accepts taps again.
    /// </summary>
    public static void EnableTaps()
    {
        if (instance == null)
            return;

        foreach (Button button in instance.GetComponentsInChildren<Button>(true))
            button.interactable = true;
    }
}
