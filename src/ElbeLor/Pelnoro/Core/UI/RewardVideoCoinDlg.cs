/*
 * Announces the coins earned from a rewarded video and pays them on OK. A light behind the coin
 * turns continuously.
 */
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class RewardVideoCoinDlg : Dialog
    {
        public GameObject CoinImg;
        public GameObject bgLight;
        public UnityEngine.UI.Text rewardNum;

        private int rewardCoinNum;

        static RewardVideoCoinDlg instance = null;

        public static RewardVideoCoinDlg Instance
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
        protected override void Start()
        {
            base.Start();
        }
        private void OnEnable()
        {
            // Random.Range with ints excludes its upper bound, so the offset runs from -15 to -5
            // and a base price of 100 gives 85 to 95. The value is picked anew on each enable, and
            // the same value is shown and paid.
            rewardCoinNum = GameConfig.Prices[GameConfig.RewardVideoCoinNum]+Random.Range(-15,-4);
            rewardNum.text = "+" + rewardCoinNum.ToString();
        }

        public void BtnOkClicked()
        {
            // Closes first, then records the bonus in analytics and flies the coins from CoinImg
            // to the counter.
            Close();
            Umeng.GA.Bonus(rewardCoinNum, Umeng.GA.BonusSource.Source8);
            TopCanvasManager.Instance.ShowRewardCoin(CoinImg.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0.2f, rewardCoinNum, 3);
        }
    }
}
