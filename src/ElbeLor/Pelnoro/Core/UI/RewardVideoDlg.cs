/*
 * Offers a rewarded video for coins: OK hides the dialog and starts the video, and Close dismisses
 * it.
 */
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class RewardVideoDlg : Dialog
    {
        public GameObject CoinImg;
        public GameObject bgLight;

        static RewardVideoDlg instance = null;

        public static RewardVideoDlg Instance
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
            Functions.Instance.LoopRotate(bgLight, 24f);
        }
        public void BtnOkClicked()
        {
            // Type 0 marks the video as the coin reward; the spin offer sets 1 before making the
            // same ShowRewardVideo call.
            GlobalVariables.RewardVideoType = 0;
            AudioManager.Instance.PlayAudioEffect("button_click");
            ElbeLorAdManager.Instance.ShowRewardVideo();
            Hide();
        }
        public void BtnCloseClicked()
        {
            Close();
        }
    }
}
