/*
 * Builds the level grid for Player.CurrentChapter and splits the chapter's levels, in Index order,
 * into pages of twelve that a HorizontalScrollSnap pages through. Start opens a new page every
 * twelfth level and adds each level node to the current page. It then restores the last viewed
 * page from the PlayerPrefs key "lsmp", and OnDestroy writes the page back. A tapped node loads
 * its level only if the player has unlocked it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;

public class LevelSelectMenu : BaseMenu
{
        public LocalizedText Text_Title;
        public Text Text_Stars;
        public GameObject BonusText;

        public GameObject PanelTemplate;
        public GameObject LevelTemplate;

        public HorizontalScrollSnap controller;

        /// <summary>
        /// The page that CreateLevelNode parents new nodes to. CreatePanel must have run before the
        /// first node is added.
        /// </summary>
        private Transform currentPanel;
        
        private bool isReady;

        protected override void OnAwake()
        {
            PanelTemplate.SetActive(false);
            LevelTemplate.SetActive(false);
            // The bonus text shows only in chapter 5, and only while some of its stars are still
            // uncollected.
            BonusText.SetActive(Player.CurrentChapter == 5 && Player.StarsCollectedForChapter(5) < Player.StarsAvailableForChapter(5));
        }

        private void Start()
        {
            CritterEscape.SetThemeToMain();
            int chapterId = Player.CurrentChapter;

            Text_Title.SetSource(CritterEscape.Chapters[chapterId].Name);
            Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter(chapterId), Player.StarsAvailableForChapter(chapterId));

            int index = 0;
            foreach (LevelMetadata meta in CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).OrderBy(l => l.Index))
            {
                // index counts the nodes already placed, so pages open at 0, 12, 24 and so on.
                // Levels 1–12 go on page one and level 13 starts page two.
                if (index % 12 == 0)
                {
                    currentPanel = CreatePanel();
                }

                index++;
                CreateLevelNode(meta);
            }

            // Falls back to page 1 when no page has been saved yet.
            controller.StartPage = PlayerPrefs.GetInt("lsmp", 1);
            controller.Initialize();
            isReady = true;
        }

        private void OnDestroy()
        {
            // Saves the page the scroller is heading to, so reopening this menu shows the same
            // page.
            PlayerPrefs.SetInt("lsmp", controller.TargetPage);
            PlayerPrefs.Save();
        }

        private Transform CreatePanel()
        {
            GameObject obj = Instantiate(PanelTemplate);
            obj.SetActive(true);

            Transform node = obj.transform;
            node.SetParent(PanelTemplate.transform.parent);
            node.localPosition = PanelTemplate.transform.localPosition;
            node.localScale = Vector3.one;
            node.localRotation = Quaternion.identity;

            return node;
        }

            private void CreateLevelNode(LevelMetadata level)
            {
                GameObject obj = Instantiate(LevelTemplate);
                obj.SetActive(true);

                Transform node = obj.transform;
                node.SetParent(currentPanel);
                node.localPosition = Vector3.zero;
                node.localScale = Vector3.one;
                node.localRotation = Quaternion.identity;
                // Init fills the node's label, lock and stars. SetId stores the level id that
                // OnLevelTapped reads back from the tapped object.
                obj.GetComponent<LevelSelectMenuLevel>().Init(level.LevelId);
                obj.SetId(level.LevelId);
            }

        public void OnButtonTapped_Back()
        {
            if (!isReady) return;
            isReady = false;
            SceneManager.LoadScene("UI_ChapterSelect");
        }

        public void OnLevelTapped(GameObject obj)
        {
            if (!isReady) return;
            // A locked level is only logged, and isReady stays set so other taps still work.
            if (Player.LevelUnlocked(obj.GetId()))
            {
                isReady = false;
                CritterEscape.LoadLevel(obj.GetId());
                // The menu is destroyed after the load starts, which also runs OnDestroy and saves
                // the page.
                Destroy(gameObject);
            }
            else
            {
                Debug.LogFormat("Level not unlocked");
            }
        }
}
