/*
 * One entry in the media menu, which plays a video or opens a comic once its level requirement is
 * met. The entry stays locked until LevelRequirement is completed, and requirement 120 also needs
 * every star of chapter 5. Tapping a locked entry pulses the requirement text. Every tap path ends
 * by re-enabling taps both in MediaMenu and on this item.
 */
using System;
using UnityEngine;

public class MediaMenuItem : MonoBehaviour
{
        public GameObject LockedPanel;
        public GameObject ReqText;

        public bool IsVideo;
        public string MediaId;
        public int LevelRequirement;

        private bool isReady;

        public void Start()
        {
            isReady = true;
            LockedPanel.SetActive(!MeetsRequirement());
        }

        private bool MeetsRequirement()
        {
            if (!Player.LevelCompleted(LevelRequirement) || (LevelRequirement == 120 && Player.StarsCollectedForChapter(5) != Player.StarsAvailableForChapter(5)))
                return false;
            return true;
        }

        private void MediaCompleted()
        {
            MediaMenu.EnableTaps();
            isReady = true;
            // Restores the comics theme after playback. The video path clears the theme with
            // SetTheme(null) first.
            CritterEscape.SetTheme(ResourceManager.GetAudioClip("ce_motion_comics_theme"));
        }

        public void OnTapped()
        {
            if (!isReady) return;
            // Cleared before anything plays, so repeat taps are ignored until a completion
            // callback runs.
            isReady = false;

            if (!MeetsRequirement())
            {
                LeanTween.punchScale(ReqText, 0.25f, 0.8f).setOnComplete(() =>
                {
                    isReady = true;
                    MediaMenu.EnableTaps();
                });
            }
            else
            {
                if (IsVideo)
                {
                    CritterEscape.SetTheme(null);
                    MoviePlayer.Play(string.Format("{0}.mp4", MediaId), () =>
                    {
                        MediaCompleted();
                    }, false);
                }
                else
                {
                    // MediaId must parse as an integer here, or Convert.ToInt32 throws
                    // FormatException.
                    ComicMenu.Show(Convert.ToInt32(MediaId), false, () =>
                    {
                        MediaCompleted();
                    });
                }
            }
        }
}
