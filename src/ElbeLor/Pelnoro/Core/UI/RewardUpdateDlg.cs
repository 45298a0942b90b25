/*
 * Shows the update notice and pays a fixed coin reward for it. Show removes the '/' separators
 * from GlobalVariables.updateText. OK locks the buttons and flies
 * GameConfig.Prices[RewardUpdateCoinNum] coins from CoinImg to the coin counter. When the
 * CoinFlyComplete event arrives, the dialog hides after 0.6 s and opens the next dialog waiting in
 * GlobalVariables.DialogOpenList.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class RewardUpdateDlg : Dialog
    {
        public GameObject CoinImg;
        public Text updateText;
        public GameObject btnOk;
        public GameObject btnClose;

        static RewardUpdateDlg instance = null;
        private UnityEngine.Events.UnityAction coinFly;

        public static RewardUpdateDlg Instance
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
            coinFly = CoinFlyEnd;
        }
        public void BtnOkClicked()
        {
            // The buttons stay locked after this tap; OnEnable frees them the next time the dialog
            // becomes active.
            ToggleBtnClick(false);
            TopCanvasManager.Instance.ShowRewardCoin(CoinImg.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0.2f, GameConfig.Prices[GameConfig.RewardUpdateCoinNum],3);
        }
        public override void Show()
        {
            Debug.Log("show RewardUpdateDlg");
            base.Show();
            string joinedText = string.Empty;
            // The pieces are joined with nothing between them, so "New levels/More words" displays
            // as "New levelsMore words". Text without a '/' shows unchanged.
            string[] sentences = GlobalVariables.updateText.Split('/');
            foreach (string s in sentences)
            {
                Debug.Log("sentence " + s);
                joinedText += s;
            }
            updateText.text = joinedText;
        }

        private void CoinFlyEnd()
        {
            if (gameObject.activeSelf)
            {
                // Hides rather than closes, then opens at most one queued dialog, so queued
                // dialogs open one per coin flight.
                Timer.Schedule(this, 0.6f, () => {
                    Hide();
                    if (GlobalVariables.DialogOpenList.Count > 0)
                        DialogManager.Instance.ShowDialog(GlobalVariables.DialogOpenList.Dequeue());
                });
            }
        }

        public void ToggleBtnClick(bool isEnable)
        {
            btnOk.GetComponent<Image>().raycastTarget = isEnable;
            btnClose.GetComponent<Image>().raycastTarget = isEnable;
        }
        private void OnEnable()
        {
            ToggleBtnClick(true);
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, coinFly);
        }

        private void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, coinFly);
        }

    }
}
