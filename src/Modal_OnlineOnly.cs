/*
 * Runs the same modal flow for a different prefab. Show keeps the dismiss handler in a static
 * field and spawns the prefab when no instance exists. Start pops the modal in, and Outro_Sequence
 * fades it out, calls the handler once and destroys the object. Its waits use WaitForSeconds, so
 * their length follows Time.timeScale, while its tweens use estimated time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Modal_OnlineOnly : MonoBehaviour
{
        public static Modal_OnlineOnly instance;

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
                Instantiate(Resources.Load("UI/Modal_OnlineOnly", typeof(GameObject)));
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
            // isReady turns on after the one-second pop-in, so a close can't cut the intro short.
            yield return new WaitForSeconds(1f);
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

            // 0.8 s covers the 0.1 s delay plus the 0.5 s fade before the handler runs.
            yield return new WaitForSeconds(0.8f);

            if (onDismissed != null)
                onDismissed();

            // Cleared so that a handler from an earlier Show can't run on a later close.
            onDismissed = null;

            Destroy(gameObject);

        }
}
