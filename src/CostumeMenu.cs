/*
 * Builds a costume picker from CritterEscape.Costumes, previews the chosen costume on Critter and
 * lets the player equip costumes they own. OnAwake clones Template_Costume once per costume id and
 * fills the info panel for the active costume. The Start coroutine slides the three panels in
 * after two seconds and only then sets isReady. Tapping a tile changes currentCostume, refreshes
 * the panels through UpdateInfo and spins the critter, which blocks taps for 1.3 seconds. The
 * equipped and selected fields hold the "Equipped" marker objects of the active tile and of the
 * last tapped tile, and Equip moves the visible marker from one to the other.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;
using Norvelia.Core.Client.Utilities;

public class CostumeMenu : BaseMenu
{
        public CostumeCritter Critter;
        
        public RectTransform Panel_Background;
        public RectTransform Panel_Critter;
        public RectTransform Panel_Info;
        public GameObject Panel_Locked;
        public GameObject Panel_Unlocked;
        public GameObject Panel_Unlocked_Equip;
        public GameObject Panel_Unlocked_Equipped;

        public GameObject Template_Costume;

        public GameObject Icon_Music;
        public GameObject Icon_Power;

        public Slider Slider_UnlockProgress;
        public LocalizedText Text_Name;
        public LocalizedText Text_Description;
        public LocalizedText Text_BonusDescription;
        public LocalizedText Text_UnlockDescription;
        public Text Text_UnlockProgress;

        public AudioSource Click;

        /// <summary>
        /// Marker child named "Equipped" on the tile of the costume saved as active. It stays null
        /// until AddCostume reaches that id.
        /// </summary>
        private GameObject equipped;
        /// <summary>
        /// Marker child of the tile tapped last, set by OnButtonTapped_Costume.
        /// OnButtonTapped_Equip makes it the new equipped marker.
        /// </summary>
        private GameObject selected;

        /// <summary>
        /// Id of the costume being previewed, which can differ from Player.ActiveCostume until
        /// Equip is tapped.
        /// </summary>
        private int currentCostume;

        /// <summary>
        /// False until the intro slide ends, and false again while a spin or scene change runs. The
        /// Back and Costume handlers check it.
        /// </summary>
        private bool isReady;

        protected override void OnAwake()
        {
            // The template stays hidden and only serves as the source for Instantiate. Each clone
            // is activated separately.
            Template_Costume.SetActive(false);
            // Pushes the info panel 1600 units right so that Start can tween it back into view by
            // the same amount.
            Panel_Info.localPosition += Vector3.right * 1600;

            foreach (int key in CritterEscape.Costumes.Keys)
            {
                AddCostume(key);
            }

            Debug.LogFormat("Default costume: [{0}]", Player.ActiveCostume);
            currentCostume = Player.ActiveCostume;
            Critter.SetCostume(currentCostume);
            UpdateInfo();
        }

        private IEnumerator Start()
        {
            // Waits two seconds, then tweens the background and critter panels 500 units left and
            // the info panel 1600 units left over one second. It waits that second out before
            // enabling taps.
            yield return new WaitForSeconds(2);
            LeanTween.moveLocalX(Panel_Background.gameObject, Panel_Background.localPosition.x - 500, 1).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveLocalX(Panel_Critter.gameObject, Panel_Critter.localPosition.x - 500, 1).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveLocalX(Panel_Info.gameObject, Panel_Info.localPosition.x - 1600, 1).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(1);
            isReady = true;
        }

        /// <summary>
        /// Clones the template under the template's parent and loads the tile picture from
        /// Resources by id, so id 3 loads Costumes/Images/critter_3. It shows the Locked overlay
        /// when the player lacks the costume and stores the id on the object so a tap can read it
        /// back.
        /// </summary>
        private void AddCostume(int id)
        {
            GameObject obj = Instantiate(Template_Costume);
            obj.SetActive(true);
            Transform node = obj.transform;
            node.SetParent(Template_Costume.transform.parent);
            node.localPosition = Vector3.zero;
            node.localRotation = Quaternion.identity;
            node.localScale = Vector3.one;

            RawImage img = obj.GetComponentsInChildren<RawImage>().FirstOrDefault(i => i.name == "Image");
            img.texture = Resources.Load<Texture2D>(string.Format("Costumes/Images/critter_{0}", id));
            img.SetNativeSize();

            // This search covers active children only. A child named Locked must exist, or the
            // .gameObject access throws.
            obj.GetComponentsInChildren<Transform>().FirstOrDefault(i => i.name == "Locked").gameObject.SetActive(!Player.HasCostume(id));
            obj.SetId(id);
            if (id == Player.ActiveCostume)
            {
                // Passing true includes inactive children, so the marker is found while it is
                // still inactive.
                equipped = obj.GetComponentsInChildren<Transform>(true).FirstOrDefault(i => i.name == "Equipped").gameObject;
                equipped.SetActive(true);
            }
        }

        /// <summary>
        /// Refreshes the info panel from currentCostume's metadata: name and description, the one
        /// bonus icon that matches BonusType, and either the unlock-progress panel or the
        /// equip/equipped buttons.
        /// </summary>
        private void UpdateInfo()
        {
            CostumeMetadata meta = CritterEscape.Costumes[currentCostume];
            Text_Name.SetSource(meta.Name);
            Text_Description.SetSource(meta.Description);

            Icon_Music.SetActive(meta.BonusType == (int)CostumeBonusTypes.Music);
            Icon_Power.SetActive(meta.BonusType == (int)CostumeBonusTypes.Power);
            switch ((CostumeBonusTypes)meta.BonusType)
            {
                case CostumeBonusTypes.Music:
                // Any BonusType other than Power falls through to the same text as Music.
                default:
                    Text_BonusDescription.SetSource(183);
                    break;
                case CostumeBonusTypes.Power:
                    Text_BonusDescription.SetSource(184);
                    break;
            }

            if (Player.HasCostume(currentCostume))
            {
                Panel_Locked.SetActive(false);
                Panel_Unlocked.SetActive(true);

                if (Player.ActiveCostume == currentCostume)
                {
                    Panel_Unlocked_Equip.SetActive(false);
                    Panel_Unlocked_Equipped.SetActive(true);
                }
                else
                {
                    Panel_Unlocked_Equip.SetActive(true);
                    Panel_Unlocked_Equipped.SetActive(false);
                }
            }
            else
            {
                Panel_Locked.SetActive(true);
                Panel_Unlocked.SetActive(false);

                Text_UnlockDescription.SetSource(meta.UnlockDescription);
                // With progress 3 and requirement 10, the label reads "3 / 10" and the slider gets
                // 0.3. The float cast avoids integer division, which would give 0.
                Text_UnlockProgress.text = string.Format("{0} / {1}", Player.CostumeUnlockProgress(currentCostume), meta.UnlockRequirement);
                Slider_UnlockProgress.value = (float)Player.CostumeUnlockProgress(currentCostume) / meta.UnlockRequirement;
            }
        }

        public void OnButtonTapped_Back()
        {
            // Both the menu and the critter must be idle. isReady is then cleared so that a second
            // tap can't queue another scene load during the one-second delay.
            if (!isReady) return;
            if (!Critter.IsReady) return;
            isReady = false;
            Critter.PlayMain();
            ThreadedDelegate.ExecuteDelayed(1, () =>
            {
                CritterEscape.SetThemeToMain();
                SceneManager.LoadScene("UI_Main");
            });
        }

        public void OnButtonTapped_Equip()
        {
            // Saves the previewed costume as active immediately.
            Player.ActiveCostume = currentCostume;
            Player.Save();

            Panel_Unlocked_Equip.SetActive(false);
            Panel_Unlocked_Equipped.SetActive(true);

            Click.Play();

            if (equipped != null)
                equipped.SetActive(false);

            // The tile tapped last becomes the equipped tile, and its marker is shown.
            equipped = selected;
            equipped.SetActive(true);
        }

        public void OnButtonTapped_Costume(GameObject obj)
        {
            if (!isReady) return;
            if (!Critter.IsReady) return;
            // Tapping the costume already being previewed does nothing, so no new spin starts.
            if (currentCostume == obj.GetId()) return;
            currentCostume = obj.GetId();
            UpdateInfo();
            isReady = false;

            Critter.SpinLeft();
            // The info panel updates at once, the model swaps 0.25 s into the spin, and taps
            // reopen at 1.3 s.
            ThreadedDelegate.ExecuteDelayed(0.25f, () => Critter.SetCostume(currentCostume));
            ThreadedDelegate.ExecuteDelayed(1.3f, () => isReady = true);

            selected = obj.GetComponentsInChildren<Transform>(true).FirstOrDefault(i => i.name == "Equipped").gameObject;
        }
}
