/*
 * Shows the player's progress toward the extra-word prize box and pays out its coins. Show reads
 * LevelExtraWordFound and the required count for ExtraWordLevel to fill the bar. When the box is
 * full, Show opens it, raises its coin and arms rewardAvailable. Collect calls GivePrize(false); a
 * share starts in BtnShareClicked and returns as a ShareLinkSuccess or ShareLinkFailed event, and
 * success calls GivePrize(true) for one and a half times the coins. Each payout moves to the next
 * level, keeps the surplus words, and a CoinFlyComplete event then closes the dialog a second
 * later.
 */
using DG.Tweening;
using Firebase.Analytics;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class PrizeDlg : Dialog
    {
        public Animator titleAnim;

        public Text rewardProgress;
        public Text rewardCoinNum;

        public GameObject rewardCoinLight;

        public Button nextBtn;
        public Button closeBtn;
        public Button shareBtn;

        public Text nextBtnLabel;

        /// <summary>
        /// True only between a Show that found the box full and the next GivePrize. Both the
        /// Collect button and a share success check it before paying, so one full box pays once.
        /// </summary>
        public bool rewardAvailable;

        public GameObject BoxSpine;
        public Image BoxImage;

        public GameObject BoxCoin;
        public Text BoxCoinNum;

        static PrizeDlg instance = null;

        /// <summary>
        /// Created once in Awake, then passed to StartListening in OnEnable and to StopListening in
        /// OnDisable, so the same delegates are added and removed.
        /// </summary>
        private UnityAction coinFly;
        private UnityAction shareLinkSucc;
        private UnityAction shareLinkFail;

        public Image slider;

        public GameObject rewardCoin;
        public GameObject progressBarCoin;
        public GameObject shareCoin;

        private GameObject reward;

        public Text bonusCoin;

        /// <summary>
        /// Local position of the box coin, taken in Start before any tween moves it. OnDisable puts
        /// the coin back here.
        /// </summary>
        private Vector3 boxCoinInitPos;

        public static PrizeDlg Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Awake()
        {
            instance = this;
            coinFly = CoinFlyEnd;
            shareLinkFail = ShareLinkFail;
            shareLinkSucc = ShareLinkSucc;
        }

        protected override void Start()
        {
            slider.SetNativeSize();
            base.Start();

            // The box coin starts at zero scale and stays invisible until PlayBoxCoinAnime grows
            // it for a full box.
            BoxCoin.transform.localScale = Vector3.zero;
            boxCoinInitPos = BoxCoin.transform.localPosition;
        }

        private void InitTweens()
        {
        }

        private void ShowTitle()
        {
            titleAnim.SetTrigger("show");
        }

        private void CoinFlyEnd()
        {
            // Only an active dialog schedules its close, so a coin flight that ends after the
            // dialog is gone does nothing here.
            if (gameObject.activeSelf)
            {
                Timer.Schedule(this, 1f, () => {
                   Close();
                });
                
            }

        }

        /// <summary>
        /// Pays the share bonus only while the dialog is still showing a full box, so a late
        /// success event or a share before the box is full cannot pay out.
        /// </summary>
        private void ShareLinkSucc()
        {
            if (gameObject.activeSelf)
            {
                // Locks the buttons before paying so no tap can start a second payout.
                ToggleBtnClick(false);
                Debug.Log("Share link and claim prize.");

                Functions.Instance.UmengAnalysis("ShareExtraWord");


                if (rewardAvailable)
                {
                    GivePrize(true);
                }
                // Closes whether or not a prize was paid, so a share from a box that isn't full
                // just dismisses the dialog.
                Close();
            }

        }

        private void ShareLinkFail()
        {
            // A failed share gives the buttons back so the player can collect or try again.
            ToggleBtnClick(true);
        }

        public void GivePrize(bool ifShare)
        {

            Debug.Log("give prize");
            int rewardNum = 0;

            ToggleBtnClick(false);
            Debug.Log("reward num "+ rewardNum);
            Debug.Log("UserData.Instance.GetService ().ExtraWordLevel  " + UserData.Instance.GetService().ExtraWordLevel);
            // Clears the flag before anything else so no other path can pay the same box.
            rewardAvailable = false;
            // Subtracts the words this level needed, using the level before the increment below.
            // For example, 12 found with 10 required leaves 2 that carry into the next level.
            UserData.Instance.GetService().LevelExtraWordFound -= ExtraWordConfig.GetRequiredWord(UserData.Instance.GetService().ExtraWordLevel);

            if (ifShare)
            {
                // A share pays 1.5 times the base reward, cut to an integer, so a reward of 25
                // pays 37. The coins fly from the share coin's position to the current coin
                // counter.
                rewardNum = (int)(ExtraWordConfig.GetReward(UserData.Instance.GetService().ExtraWordLevel) * 1.5f);
                TopCanvasManager.Instance.ShowRewardCoin(shareCoin.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, rewardNum,3);
            }
            else
            {
                rewardNum = ExtraWordConfig.GetReward(UserData.Instance.GetService().ExtraWordLevel);
                // Stops the box coin's looping pulse and hides it. The flight still starts from
                // the coin's last position.
                DOTween.Kill(BoxCoin.transform, false);
                BoxCoin.SetActive(false);
                TopCanvasManager.Instance.ShowRewardCoin(BoxCoin.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, rewardNum,3);
            }
            Umeng.GA.Bonus(rewardNum, Umeng.GA.BonusSource.Source4);
            // The level advances only after the reward above has been read, so the payout uses the
            // level just completed.
            UserData.Instance.GetService().ExtraWordLevel++;

            // If the leftover words don't already meet the next level's requirement, the game
            // scene stops its prize animation and clears prizeShowing. For example, 2 left against
            // 15 required stops it, while 20 left keeps it running.
            if (UserData.Instance.GetService().LevelExtraWordFound < ExtraWordConfig.GetRequiredWord(UserData.Instance.GetService().ExtraWordLevel))
            {
                GameSceneUIManager.Instance.StopPrizeAnim();
                GameSceneUIManager.Instance.prizeShowing = false;
            }


        }
        public void BtnShareClicked()
        {
            Debug.Log("BtnShareClicked");
            // Only flags the share and locks the buttons; the result comes back through the
            // ShareLinkSuccess or ShareLinkFailed event.
            GlobalVariables.IsSharing = true;
            ToggleBtnClick(false);
        }

        public void BtnNextClicked()
        {
            ToggleBtnClick(false);
            // With a full box the button reads Collect and pays; otherwise it reads Close and just
            // closes.
            if (rewardAvailable)
            {
                GivePrize(false);
            }
            else
            {
                Close();
            }
        }


        public void BtnHelpClicked()
        {
            DialogManager.Instance.ShowDialog("HowToPlayExtraDlg");
        }

        public void BtnCloseClicked()
        {
            ToggleBtnClick(false);
            Close();
        }

        public override void Show()
        {

            Debug.Log("show prize dlg");
            base.Show();
            // Shows found over required for the current level, for example "7/10".
            rewardProgress.text = UserData.Instance.GetService().LevelExtraWordFound + "/" + ExtraWordConfig.GetRequiredWord(UserData.Instance.GetService().ExtraWordLevel);

            BoxCoinNum.text = ExtraWordConfig.GetReward(UserData.Instance.GetService().ExtraWordLevel).ToString();
            // Both counts are cast to float so the bar fills by the real fraction: 7 of 10 gives
            // 0.7, not the 0 of integer division.
            float progress = (float)UserData.Instance.GetService().LevelExtraWordFound / (float)ExtraWordConfig.GetRequiredWord(UserData.Instance.GetService().ExtraWordLevel);
            slider.fillAmount = progress;


            Debug.Log(" progress " + progress.ToString());

            iTween.Stop(rewardCoinLight);

            // The box counts as full once found reaches or passes the requirement. Surplus words
            // carried from an earlier payout can make this true on the next Show.
            if (UserData.Instance.GetService().LevelExtraWordFound >= ExtraWordConfig.GetRequiredWord(UserData.Instance.GetService().ExtraWordLevel))
            {
                Debug.Log("all found");
                BoxImage.gameObject.SetActive(false);
                // Clears the name first, so that setting "animation" is always a change of value,
                // even when an earlier showing set the same name.
                BoxSpine.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = string.Empty;
                BoxSpine.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "animation";
                BoxSpine.SetActive(true);

                PlayBoxCoinAnime();

                nextBtnLabel.text = "Collect";
                rewardAvailable = true;
                rewardCoinLight.SetActive(true);
                // RotateBy counts in full turns, so z -1 is one turn about the z axis. The turn
                // takes 12 seconds, runs linearly and loops while the dialog shows a full box.
                Hashtable hashTable = new Hashtable();
                hashTable.Add("z", -1);
                hashTable.Add("time", 12);
                hashTable.Add("easeType", iTween.EaseType.linear);
                hashTable.Add("loopType", "loop");
                iTween.RotateBy(rewardCoinLight, hashTable);

            }
            else
            {
                nextBtnLabel.text = "Close";
                BoxImage.gameObject.SetActive(true);
                BoxSpine.SetActive(false);
                rewardCoinLight.SetActive(false);
            }

        }

        private void PlayBoxCoinAnime()
        {
            // Grows the coin to full size in 0.3 s right away; the rise below waits one second
            // before it starts.
            BoxCoin.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutExpo);

            // After the 1 s delay the coin is made active and moves up to local y 200 in 0.3 s.
            BoxCoin.transform.DOLocalMoveY(200f, 0.3f).SetEase(Ease.OutExpo).SetDelay(1f).OnStart(() => {
                BoxCoin.SetActive(true);
            }).OnComplete(() => {
                // Once risen, the coin pulses between full size and 105% every 0.8 s. It loops
                // without end (-1) until DOTween.Kill runs in GivePrize or OnDisable.
                BoxCoin.transform.DOScale(new Vector3(1.05f, 1.05f, 1f), 0.8f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            });
        }


        public void ToggleBtnClick(bool isEnable)
        {
            // Turns off hit testing on each button's Image, so taps pass through while the buttons
            // stay visible.
            nextBtn.gameObject.GetComponent<Image>().raycastTarget = isEnable;
            closeBtn.gameObject.GetComponent<Image>().raycastTarget = isEnable;
            shareBtn.gameObject.GetComponent<Image>().raycastTarget = isEnable;
        }
        private void OnEnable()
        {
            // Each time the dialog becomes active, the buttons become clickable again and the
            // three events are listened to until OnDisable.
            ToggleBtnClick(true);
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, coinFly);
            EventManager.Instance.StartListening(Constants.ShareLinkFailed, shareLinkFail);
            EventManager.Instance.StartListening(Constants.ShareLinkSuccess, shareLinkSucc);
        }


        private void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, coinFly);
            EventManager.Instance.StopListening(Constants.ShareLinkFailed, shareLinkFail);
            EventManager.Instance.StopListening(Constants.ShareLinkSuccess, shareLinkSucc);
            // Stops the box coin's tweens and puts it back to hidden and at its start position,
            // so the next Show plays the rise from the same place.
            DOTween.Kill(BoxCoin.transform, false);
            BoxCoin.transform.localScale = Vector3.zero;
            BoxCoin.transform.localPosition = boxCoinInitPos;
            BoxCoin.SetActive(false);
        }

    }
}
