/*
 * Asks the player to rate the game. Rate plays the click sound, sets two global flags and opens
 * the store page; Cancel plays the click and closes the dialog.
 */
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class RateDlg : Dialog
    {
        static RateDlg instance = null;

        public static RateDlg Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void BtnRateClicked()
        {
            AudioManager.Instance.PlayAudioEffect("button_click");
            // Both flags are set before OpenURL sends the player out of the app, so they already
            // hold these values when the store page takes focus.
            GlobalVariables.ResumeFromDesktop = false;
            GlobalVariables.SwitchOutRate = true;
            Application.OpenURL("market://details?id=com.example.wordgame");

        }

        public void BtnCancelClicked()
        {
            AudioManager.Instance.PlayAudioEffect("button_click");
            Close();
        }
    }
}
