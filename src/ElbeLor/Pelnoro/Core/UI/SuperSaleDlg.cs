/*
 * Presents the time-limited super sale chosen by SuperSaleType and counts down its remaining time.
 * Show fills the discount, coin count and price from SuperSaleConfig.Sales and starts
 * UpdateRemainTm once a second. Each tick refreshes the sale state and either updates the HH:MM:SS
 * countdown or closes the dialog and stops the ticks. Buy shows the mask dialog over the screen
 * and starts the purchase 0.4 s later.
 */
using ElbeLor.Pelnoro.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class SuperSaleDlg : Dialog
    {
        public GameObject CoinImg;
        public Text discountText;
        public Text coinText;
        public Text remainTm;
        public Text priceText;
        public Text newBieInfo;
        public GameObject banner;

        static SuperSaleDlg instance = null;

        private static Timer.Task fw = null;

        public static SuperSaleDlg Instance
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

        public override void Show()
        {
            base.Show();
            GlobalVariables.SuperSaleDisplayed = true;
            // The first tick runs at once, then one runs every second until CancelInvoke in
            // UpdateRemainTm.
            InvokeRepeating("UpdateRemainTm", 0f, 1);
            discountText.text = SuperSaleConfig.Sales[UserData.Instance.GetService().SuperSaleType]["discount"].ToString() + "%";
            coinText.text = SuperSaleConfig.Sales[UserData.Instance.GetService().SuperSaleType]["num"].ToString();
            // Prices are stored in cents, so 499 shows as "$4.99".
            priceText.text ="$"+ (SuperSaleConfig.Sales[UserData.Instance.GetService().SuperSaleType]["price"] / 100f).ToString();
        }
        public void BtnBuyClicked()
        {
            Debug.Log("purchase product index " + UserData.Instance.GetService().SuperSaleType);
            MaskDlg.Instance.gameObject.SetActive(true);
            Timer.Schedule(this, 0.4f, () => {
                // The product index is the sale type plus 6; for example, type 1 buys product 7.
                Purchaser.Instance.BuyProduct(UserData.Instance.GetService().SuperSaleType +6);
            });
        }

        public void BtnOkClicked()
        {
            Close();
            // Pays the base amount used by the rewarded video coin dialog, without its random
            // offset.
            int rewardNum = GameConfig.Prices[GameConfig.RewardVideoCoinNum];
            TopCanvasManager.Instance.ShowRewardCoin(CoinImg.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0.2f, rewardNum, 3);
        }
        public void BtnCloseClicked()
        {
            Close();
        }

        public void UpdateRemainTm()
        {
            SuperSaleManager.UpdateSuperSale();
            if (SuperSaleManager.IsShowSuperSale())
            {
                DateTime saleStartTime = new DateTime(UserData.Instance.GetService().SaleStartTimeStamp);
                // SaleStartTimeStamp is read as DateTime ticks. The remaining ticks are the start
                // plus SuperSaleTime seconds, minus now.
                long ticks = saleStartTime.AddSeconds(SuperSaleConfig.SuperSaleTime).Ticks - DateTime.Now.Ticks;
                if(ticks>0)
                {
                    // The remaining span becomes a DateTime so its Hour, Minute and Second give
                    // the clock parts; 5400 seconds left shows 01:30:00. At zero or below, the
                    // text keeps its last value.
                    DateTime dateTime = new DateTime(ticks);
                    remainTm.text = string.Format("{0:D2}", dateTime.Hour) + ":" + string.Format("{0:D2}", dateTime.Minute) + ":" + string.Format("{0:D2}", dateTime.Second);
                }
            }
            else
            {
                Debug.Log("close super sale dlg");
                Close();
                // Cancels every repeating invoke on this component, which ends the countdown
                // started in Show.
                CancelInvoke();
            }
        }
    }
}
