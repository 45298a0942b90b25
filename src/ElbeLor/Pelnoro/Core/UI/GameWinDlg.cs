/*
 * Shows the win dialog after a level or a chapter, depending on GlobalVariables.WinType. For a
 * level clear, Show sets a progress target for the chapter bar. For a chapter clear, it shows the
 * chapter coin reward and an optional video reward. Update moves slider.fillAmount toward progress
 * a little each frame and writes the percentage label. Coin flights and reward-video success
 * arrive as EventManager events, subscribed while the object is enabled. When a chapter coin
 * flight ends, play advances to the next level or finishes the game. ToggleBtnClick blocks input
 * on the dialog buttons while a flight or video is pending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class GameWinDlg : Dialog
    {
        private static GameWinDlg instance = null;

        int numLevels;
        bool isLastLevel;
        int subWorld;
        int level;
        public GameObject Title;
        public GameObject Buttons;
        public GameObject BtnNext;
        public GameObject BtnShare;
        public GameObject BtnClose;
        public GameObject ChapterReward;
        public Text ChapterRewardNum;
        public Text ThemeText;
        public Text TitleText;
        public GameObject ShareReward;
        public Text ShareRewardNum;

        public Image slider;
        public Text progressLabel;
        public GameObject bgLight;
        /// <summary>
        /// Target fill amount between 0 and 1 that Update animates the slider toward.
        /// </summary>
        public float progress;
        private bool Animated;
        private bool AnimePlayed;

        [Header("动效参数")]
        public float TitleMoveTime;
        public float TitleMoveDelay;
        public float ProgressFadeInVelocity;
        public float ProgressFadeInDelay;
        public float ButtonFadeInVelocity;
        public float ButtonFadeInDelay;

        /// <summary>
        /// Delegates cached once so the same instances are passed to both StartListening and
        /// StopListening.
        /// </summary>
        private UnityEngine.Events.UnityAction coinFly;
        private UnityEngine.Events.UnityAction watchVideoSucc;

        public static GameWinDlg Instance { get { return instance; } }

        /// <summary>
        /// Unity runs Awake before OnEnable, so both delegates exist by the time OnEnable
        /// subscribes them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            instance = this;
            coinFly = new UnityEngine.Events.UnityAction(CoinFlyEnd);
            watchVideoSucc = new UnityEngine.Events.UnityAction(WatchVideoSucc);

            Functions.Instance.LoopRotate(bgLight, 24);
        }

        /// <summary>
        /// Input is re-enabled first, because an earlier win may have left the buttons blocked.
        /// ThemeText uses CurrentChapter - 1, so chapters are numbered from 1 here.
        /// </summary>
        public override void Show()
        {

            base.Show();
            ToggleBtnClick(true);
            Animated = false;
            ThemeText.text = GameConfig.ChapterThemes[UserData.Instance.GetService().CurrentChapter - 1];
            if (GlobalVariables.WinType == "Chapter")
            {
                ShowChapterClear();
            }
            else
            {
                ShowLevelClear();
            }
            UserData.Instance.Save();

        }

        /// <summary>
        /// Subscribing only while enabled means a hidden dialog ignores coin-flight and video
        /// events.
        /// </summary>
        private void OnEnable()
        {
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, coinFly);
            EventManager.Instance.StartListening(Constants.WatchVideoSuccess, watchVideoSucc);
        }

        private void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, coinFly);
            EventManager.Instance.StopListening(Constants.WatchVideoSuccess, watchVideoSucc);
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Each child of Title starts at local y 500 with its x unchanged, then eases to y 0. The
        /// start is staggered by its index, so the third child waits 2 * TitleMoveDelay.
        /// </summary>
        private void PlayTitleAnime()
        {
            float hidePos = 500f;
            for (int i = 0; i < Title.transform.childCount; i++)
            {
                GameObject obj = Title.transform.GetChild(i).gameObject;
                float objX = obj.transform.localPosition.x;
                obj.transform.localPosition = new Vector3(objX, hidePos);
                obj.SetActive(true);
                Hashtable config = new Hashtable();
                config.Add("y", 0);
                config.Add("time", TitleMoveTime);
                config.Add("delay", i * TitleMoveDelay);
                config.Add("isLocal", true);
                config.Add("easeType", iTween.EaseType.easeOutBack);
                iTween.MoveTo(obj, config);
            }
        }

        /// <summary>
        /// On a chapter win the coin flight runs first, and CoinFlyEnd advances the game later. On
        /// a level win the next level starts at once.
        /// </summary>
        public void BtnNextClicked()
        {
            if (GlobalVariables.WinType == "Chapter")
            {
                ShowGiveBonus();
                ToggleBtnClick(false);
            }
            else
            {
                GameLogic.Instance.NextLevel();
            }

        }

        public void BtnShareClicked()
        {
            GlobalVariables.IsSharing = true;
            
            Debug.Log("BtnShareClicked");
            ToggleBtnClick(false);
        }

        /// <summary>
        /// RewardVideoType is set before the video is shown. A successful view comes back as the
        /// WatchVideoSuccess event handled by WatchVideoSucc.
        /// </summary>
        public void BtnWatchVideoClicked()
        {
            GlobalVariables.RewardVideoType = 2;
            ToggleBtnClick(false);
            ElbeLorAdManager.Instance.ShowRewardVideo();
        }

        /// <summary>
        /// Subtracts the level count of each chapter from the global level until the remainder
        /// fits, which gives the level's position inside its chapter. For example, with 20 levels
        /// in chapters 0 and 1, a global level of 25 and chapter 1: 25 becomes 5 after chapter 0,
        /// then 5 - 20 &lt;= 0, so 5 is returned. The result is 0 if the level lies past the given
        /// chapter.
        /// </summary>
        private int GetChapterLevel(int chapter)
        {
            Debug.Log("get for chapter " + chapter);
            int level = UserData.Instance.GetService().Level;
            for (int i = 0; i <= chapter; i++)
            {
                if (level - GameConfig.GetLevelsNum(i) <= 0)
                {
                    return level;
                }
                else
                {
                    level -= GameConfig.GetLevelsNum(i);
                }
            }
            return 0;
        }

        /// <summary>
        /// ChapterRewards is indexed with Chapter - 2, so Chapter must be at least 2 here. With a
        /// reward of 100, the video text reads "+120". A progress of 1 makes Update fill the bar to
        /// 100%.
        /// </summary>
        private void ShowChapterClear()
        {
            TitleText.text = "Chapter Clear";
            ChapterReward.SetActive(true);
            if (ElbeLorAdManager.Instance.IsRewardVideoLoaded())
            {
                
                BtnShare.SetActive(true);                
                Text videoRewardText = ShareReward.GetComponentInChildren<Text>();
                videoRewardText.text = "+" + (int)(GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2] * 1.2f);
            }
            else
            {
                BtnShare.SetActive(false);
            }
            BtnNext.transform.localScale = new Vector3(1, 1, 1);
            ChapterReward.transform.localScale = new Vector3(1, 1, 1);

            AudioManager.Instance.PlayAudioEffect("level clear");
            ChapterReward.SetActive(true);

            int chapterBonus = GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2];
            ChapterRewardNum.text = "+" + chapterBonus;
            slider.SetNativeSize();
            progress = 1;
        }

        /// <summary>
        /// When the cleared level is the newest one, the bar starts one level's step below the
        /// target and Update animates the last step. For example, with 20 levels and chapter level
        /// 6, progress is 5/20 = 0.25 and the fill starts at 0.20. On a replayed level the fill is
        /// set directly to the target, so nothing animates.
        /// </summary>
        private void ShowLevelClear()
        {
            TitleText.text = "Level Clear";

            BtnShare.SetActive(false);
            BtnNext.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            ChapterReward.SetActive(false);
            AudioManager.Instance.PlayAudioEffect("level clear");
            slider.SetNativeSize();
            float pro = 0;
            if (UserData.Instance.GetService().Level == UserData.Instance.GetService().CurrentLevel)
            {
                pro = ((float)(GetChapterLevel(UserData.Instance.GetService().Level) - 1)) / ((float)GameConfig.GetLevelsNum(UserData.Instance.GetService().Chapter - 1));
                if (UserData.Instance.GetService().Level == 1)
                {
                    slider.fillAmount = 0;
                }
                else
                {
                    slider.fillAmount = pro - (1 / (float)GameConfig.GetLevelsNum(UserData.Instance.GetService().Chapter - 1));
                }
            }
           
            else
            {
                Debug.Log("not first time pass chapter " + LevelManager.Instance.GetChapter(UserData.Instance.GetService().CurrentLevel - 1));
                int level = UserData.Instance.GetService().CurrentLevel <= GameConfig.TotalLevel ? UserData.Instance.GetService().CurrentLevel : GameConfig.TotalLevel;
                if (UserData.Instance.GetService().Chapter > LevelManager.Instance.GetChapter(level))
                {
                    pro = 1;
                    slider.fillAmount = pro;
                    progressLabel.text = "100%";
                }
                else
                {
                    int chapter = UserData.Instance.GetService().Chapter - 1;
                    int chapterLevelNum = GameConfig.GetLevelsNum(chapter);
                    int levelLeftNum = LevelManager.Instance.GetChapterLevel(chapter);
                    pro = (float)levelLeftNum / chapterLevelNum;
                    slider.fillAmount = pro;
                    progressLabel.text = (Mathf.Floor(slider.fillAmount * 100)).ToString() + "%";
                }

            }
            progress = pro;
        }

        /// <summary>
        /// Each call adds one hundredth of progress. Once the target is reached, CancelInvoke stops
        /// every Invoke pending on this component.
        /// </summary>
        public void FillSlider()
        {
            if (slider.fillAmount < progress)
            {
                slider.fillAmount += (progress / 100);
            }
            else
            {
                CancelInvoke();
            }

        }
        
        /// <summary>
        /// Turning off raycastTarget on the button images stops the buttons from receiving clicks,
        /// which prevents a second press while coins are flying or a video is playing.
        /// </summary>
        public void ToggleBtnClick(bool isEnable)
        {
            BtnClose.GetComponent<Image>().raycastTarget = isEnable;
            BtnNext.GetComponent<Image>().raycastTarget = isEnable;
            BtnShare.GetComponent<Image>().raycastTarget = isEnable;
        }

        /// <summary>
        /// The coins fly from the chapter reward to the current coin image. The CoinFlyComplete
        /// event that follows reaches CoinFlyEnd.
        /// </summary>
        public void ShowGiveBonus()
        {
            Debug.Log("give chapter bonus");

            int bonus = GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2];

            TopCanvasManager.Instance.ShowRewardCoin(ChapterReward.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, bonus, 3);

            Umeng.GA.Bonus(bonus, Umeng.GA.BonusSource.Source3);
        }

        /// <summary>
        /// After a 0.4 second pause, a chapter win finishes the game once Level is past TotalLevel
        /// and otherwise starts the next level. This also runs after the video reward's coin
        /// flight.
        /// </summary>
        private void CoinFlyEnd()
        {
            if (gameObject.activeSelf)
            {
                Timer.Schedule(this, 0.4f, () =>
                {
                    if (GlobalVariables.WinType == "Chapter")
                    {
                        if (UserData.Instance.GetService().Level > GameConfig.TotalLevel)
                        {
                            GameLogic.Instance.PassCurrentGame();
                        }
                        else
                        {
                            GameLogic.Instance.NextLevel();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// With a chapter reward of 100, the player receives 120 coins. Analytics record that as
        /// 100 under Source3 and 20 under Source7.
        /// </summary>
        private void WatchVideoSucc()
        {
            Debug.Log("WatchVideoSucc");
            if (gameObject.activeSelf)
            {
                ToggleBtnClick(false);
                int watchVideoBonus = (int)(GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2] * 1.2f);
                Functions.Instance.UmengAnalysis("ChapterWinVideo");
                TopCanvasManager.Instance.ShowRewardCoin(ShareReward.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, watchVideoBonus, 3);
                Umeng.GA.Bonus(GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2], Umeng.GA.BonusSource.Source3);
                Umeng.GA.Bonus((int)(GameConfig.ChapterRewards[UserData.Instance.GetService().Chapter - 2] * 0.2f), Umeng.GA.BonusSource.Source7);
            }
        }

        /// <summary>
        /// The fill rises by at most 0.005 per frame, and the last step is clamped so it never
        /// passes progress. For example, 0.498 toward 0.5 adds only 0.002, and the label reads
        /// "50%".
        /// </summary>
        private void Update()
        {
            if (slider.fillAmount < progress)
            {
                float speed = 0.005f;
                if(progress - slider.fillAmount < speed)
                {
                    speed = progress - slider.fillAmount;
                }
                slider.fillAmount += speed;
                progressLabel.text = (Mathf.Floor(slider.fillAmount * 100)).ToString() + "%";
            }
        }


    }
}
