/*
 * Shows a modal loaded from Resources: the backdrop fades to 0.7 alpha and the container pops in,
 * and closing reverses both and calls the handler passed to Show. Show stores the handler in a
 * static field and spawns the prefab only when no instance is registered. Awake registers the new
 * instance. Timing uses realtimeSinceStartup and estimated-time tweens, so the modal animates even
 * when timeScale is 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Modal_NeedsUpdate : MonoBehaviour
{
        public static Modal_NeedsUpdate instance;

        public Image Modal;
        public AudioSource MenuWhoosh;
        public Transform Container;

        private bool isReady;
        /// <summary>
        /// Static, so calling Show again while the modal is open replaces the handler instead of
        /// opening a second modal.
        /// </summary>
        private static System.Action onDismissed;

        public static void Show(System.Action onDismissedHandler)
        {
            onDismissed = onDismissedHandler;

            if (instance == null)
            {
                // instance is set in the spawned prefab's Awake, not here.
                Instantiate(Resources.Load("UI/Modal_NeedsUpdate", typeof(GameObject)));
            }
        }
        
        private void Awake()
        {
            instance = this;
            Modal.color = new Color(0, 0, 0, 0);
            Container.localScale = Vector3.zero;
        }

        private IEnumerator Start()
        {
            MenuWhoosh.Play();
            LeanTween.alpha(Modal.gameObject, 0.7f, 0.3f).setUseEstimatedTime(true);
            LeanTween.scale(Container.gameObject, Vector3.one, 1).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.1f);
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < 1f) yield return null;
            isReady = true;
        }

        public void ClosePressed()
        {
            if (!isReady) return;
            StartCoroutine(Outro_Sequence());
        }

        private IEnumerator Outro_Sequence()
        {
            isReady = false;
            MenuWhoosh.Play();

            LeanTween.alpha(Modal.gameObject, 0, 0.5f).setUseEstimatedTime(true).setDelay(0.1f);
            LeanTween.scale(Container.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);

            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < 0.8f) yield return null;

            // The handler runs before Destroy and is then cleared, so a later Show starts fresh.
            if (onDismissed != null)
                onDismissed();

            onDismissed = null;

            // After Destroy, instance compares equal to null in Unity, so the next Show spawns a
            // new prefab.
            Destroy(gameObject);

        }
}
