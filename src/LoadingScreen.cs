/*
 * Runs the startup sequence. It waits for ServerManager to initialise while the bar creeps toward
 * 0.9, and creates the persistent CritterEscape object and analytics session once. It then deletes
 * any old .txt saves and grants full progress when it found one. Finally it fills the bar to 1,
 * fades and shrinks it, and loads the main menu scene.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : BaseMenu
{
        public bool AllLevelsPlayable;

        public Text Label_Static_Loading;
        public Image LoadingBar_Background;
        public Image LoadingBar_Fill;

        public Slider LoadingBar;

        /// <summary>
        /// Starting bar value, so the bar never begins empty.
        /// </summary>
        private float progress = 0.1f;

        protected override void Awake()
        {
            // timeScale is reset here and again in Start because the later WaitForSeconds calls
            // use scaled time and would never finish at 0.
            Time.timeScale = 1;
            AudioListener.volume = Player.Muted ? 0f : 1f;
            LoadingBar.value = progress;
        }

        private IEnumerator Start()
        {
            Time.timeScale = 1;
            CritterEscape.SetThemeToMain();

            if (!ServerManager.Initialized)
                ServerManager.Init();

            while (!ServerManager.Initialized)
            {
                // Capped at 0.9 so the bar never looks full before the server is ready. At 0.1 per
                // second it takes 8 s to climb from 0.1 to 0.9.
                if (LoadingBar.value < 0.9f)
                {
                    LoadingBar.value += Time.deltaTime * 0.1f;
                }

                yield return null;
            }

            // The Initialized flag stops a return to this scene from creating a second persistent
            // object or a second session.
            if (!CritterEscape.Initialized)
            {
                GameObject obj = new GameObject("CritterEscape");
                DontDestroyOnLoad(obj);
                Analytics.StartSession();
                CritterEscape.Initialized = true;
            }

            yield return null;

            // CheckForOldSaveFile deletes every .txt file in the persistent data folder and
            // reports whether any existed.
            if (CheckForOldSaveFile())
            {
                OldSaveExisted();
            }

            while (LoadingBar.value < 1)
            {
                // Fills the rest at 0.25 per second, so the climb from 0.9 takes 0.4 s.
                LoadingBar.value += Time.deltaTime * 0.25f;
                yield return null;
            }

            yield return new WaitForSeconds(0.1f);

            Label_Static_Loading.CrossFadeAlpha(0, 0.25f, true);
            LoadingBar_Background.CrossFadeAlpha(0, 0.25f, true);
            LoadingBar_Fill.CrossFadeAlpha(0, 0.25f, true);
            // Estimated time keeps the shrink tween independent of timeScale.
            LeanTween.scale(LoadingBar.gameObject, Vector2.zero, 0.25f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
            yield return new WaitForSeconds(0.25f);
            SceneManager.LoadScene("UI_Main");
        }

        private bool CheckForOldSaveFile()
        {
            bool flag = false;
            // Only the top folder is searched, not subfolders.
            string[] files = Directory.GetFiles(Application.persistentDataPath, "*.txt");
            if (files != null && files.Length > 0)
            {
                foreach (string file in files)
                {
                    Debug.LogFormat("Found txt file [{0}]", file);
                    File.Delete(file);
                    flag = true;
                }
            }

            return flag;
        }

        private bool TestLoadSave(string id)
        {
            // Takes the first ten characters of id, so an id shorter than ten throws
            // ArgumentOutOfRangeException.
            string path = string.Format("{0}/{1}", Application.persistentDataPath, id.Substring(0, 10) + ".txt");
            Debug.LogFormat("Checking for Old Save file at path [{0}]", path);
            if (File.Exists(path))
            {
                Debug.Log("*** FOUND **** Deleting Old Save file");
                File.Delete(path);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets every level's progress to 1, adds items 1 to 3, fills every costume's unlock
        /// progress to its requirement, and saves once at the end.
        /// </summary>
        private void OldSaveExisted()
        {
            Debug.LogFormat("Unlocking content for old player that upgraded the game.");
            foreach (LevelMetadata meta in CritterEscape.Levels.Values)
            {
                Player.SetLevelProgress(meta.LevelId, 1);
            }

            Player.AddItem(1, false);
            Player.AddItem(2, false);
            Player.AddItem(3, false);

            foreach (CostumeMetadata meta in CritterEscape.Costumes.Values)
            {
                Player.SetCostumeUnlockProgress(meta.Id, meta.UnlockRequirement);
            }

            Player.Save();
        }
}
