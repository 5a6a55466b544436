/*
 * Fills one level button from its level id: the level's number within its chapter, a lock image
 * and up to three star images. Chapter 5 levels hide the first and third star slots and light the
 * middle star when any star is collected. Other levels light stars by count, so 2 stars shows
 * Star1 and Star2.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectMenuLevel : MonoBehaviour
{
        public Text LevelText;
        public Image Locked;
        public Image Star1;
        public Image Star2;
        public Image Star3;

        private int id;

        public void Init(int levelId)
        {
            id = levelId;

            LevelText.text = CritterEscape.Levels[levelId].Index.ToString();
            Locked.enabled = !Player.LevelUnlocked(id);
            
            int stars = Player.StarsCollectedForLevel(id);
            
            if (CritterEscape.Levels[levelId].ChapterId == 5)
            {
                Star1.transform.parent.gameObject.SetActive(false);
                Star2.enabled = stars > 0;
                Star3.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                Star1.enabled = stars >= 1;
                Star2.enabled = stars >= 2;
                Star3.enabled = stars >= 3;
            }
        }
}
