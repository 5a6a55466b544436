using UnityEngine;
using System.Collections;

public class InitGame : MonoBehaviour
{
    /// <summary>
    /// Two frames are skipped before loading the main menu so assets can finish setting up.
    /// </summary>
    IEnumerator Start()
    {
        // Wait a moment for assets to set up
        yield return null;
        yield return null;
        
        // Load the Main Menu
        Application.LoadLevel("MainMenu");
    }
}
