/*
 * Settings panel cached after one scene lookup. Show copies the music, sound and vibrate flags
 * from GameUserData into the toggles, and mutes or unmutes every registered AudioSource to match
 * the sound flag before opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    /// <summary>
    /// Hộp cài đặt (tag "SettingControl"): nhạc, âm thanh, rung.
    /// </summary>
    public class SettingDialog : MonoBehaviour
    {
        /// <summary>
        /// Shared static registry. Destroyed entries read as null and are skipped in Show.
        /// </summary>
        public static List<AudioSource> audioSourceList = new List<AudioSource>();
        public GameObject panel;
        public Image background;
        public Toggle toggleMusic;
        public Toggle toggleSound;
        public Toggle toggleVibrate;
        public bool isCanvasOverlay;
        private static SettingDialog settingDialog;

        public static SettingDialog Instance()
        {
            if (settingDialog == null)
                settingDialog = (SettingDialog)FindObjectOfType(typeof(SettingDialog));
            return settingDialog;
        }

        public ModelStyle Style
        {
            // Sets an opaque gray for MAU_XAM and opaque black otherwise.
            set { background.color = value == ModelStyle.MAU_XAM ? Color.gray : Color.black; }
        }

        public void Show()
        {
            // Toggles are refreshed from the stored flags every time the panel opens.
            toggleMusic.isOn = GameUserData.IsMusicOn();
            toggleSound.isOn = GameUserData.IsSoundOn();
            toggleVibrate.isOn = GameUserData.IsVibrateOn();
            foreach (AudioSource source in audioSourceList)
                if (source != null)
                    source.mute = !GameUserData.IsSoundOn();
            panel.SetActive(true);
        }

        public void Hide()
        {
            panel.SetActive(false);
        }
    }
}
