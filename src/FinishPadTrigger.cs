/*
 * Completes the level the first time a collider with a CEPlayer component enters the pad, adding
 * forward movement to the player; the flag blocks repeat entries.
 */
using UnityEngine;

public class FinishPadTrigger : MonoBehaviour
{
    private bool HasEnteredTrigger = false;

	void OnTriggerEnter(Collider obj)
    {
        if (HasEnteredTrigger == false && obj.gameObject.GetComponent<CEPlayer>() != null)
        {
            HasEnteredTrigger = true;

            // Slide player into hole
            CritterEscape.Player.gameObject.AddComponent<MoveObjectForward>();

            CritterEscape.LevelCompleted();
        }
    }
}
