/*
 * Runs the main menu canvas. Awake moves it under the "UI" object and hides it, and ShowUI makes
 * it visible. Whenever the Facebook-status or user-data events fire, it refreshes the coin count
 * and button visibility. ShowUI also plays the intro tweens and decides which popups to open: it
 * queues their names in GlobalVariables.DialogOpenList and opens the head of that queue after 0.6
 * s. Super sale state comes from SuperSaleManager, and a once-a-second UpdateSuperSale repeat
 * keeps the button and countdown in step. Button handlers either open a dialog by name through
 * DialogManager or fade out and load GameScene after a 0.6 s timer.
 */
using DG.Tweening;
using ElbeLor.Pelnoro.Core;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ElbeLor.Pelnoro.Core.UI
{
    /// <summary>
    /// Instance is set in Awake, so it stays null until a MainSceneUIManager has woken, and each
    /// later instance replaces the reference.
    /// </summary>
    public class MainSceneUIManager : MonoBehaviour
    {
        public GameObject verticalButtons;
        public GameObject bottomButtons;
        public GameObject superSaleBtn;
        public GameObject btnInbox;
        public GameObject btnAchievement;
        public GameObject testLevelBtn;
        public GameObject topCoinImg;
        public GameObject btnDaily;
        public Text remainTm;
        public Text calenMonth;
        public Text calenDay;
        [HideInInspector]
        private UnityAction eventListener;
        private static MainSceneUIManager instance;
        public Button spin;
        public Image coinImage;
        public Text coin;
        public static MainSceneUIManager Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            Functions.Instance.CheckLoginTime();
            // Both events route to UpdateUI, which rewrites the coin text and then reapplies the
            // Facebook and daily button rules.
            eventListener = new UnityAction(UpdateUI);
            EventManager.Instance.StartListening(Constants.FacebookStatusChanged, eventListener);
            EventManager.Instance.StartListening(Constants.UserDataChanged, eventListener);

            instance = this;
            // Needs an active object named "UI" in the scene. Scale and local position are reset
            // after the parent change so the canvas sits at unit scale at the parent's origin.
            gameObject.transform.SetParent(GameObject.Find("UI").transform);
            gameObject.transform.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            gameObject.transform.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1);
            // Starts inactive. ShowUI is what activates it, so Start and any Invoke-driven work
            // only begin after the first ShowUI call.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity runs Start after the first activation, which ShowUI performs. Its
        /// superSaleBtn.SetActive(false) therefore lands after ShowUI's; while a sale is live, the
        /// repeating UpdateSuperSale turns the button back on 0.2 s later.
        /// </summary>
        void Start()
        {
            Debug.Log("main scene start");
            UpdateUI();
            if (TestConfig.Instance.TestLevel)
            {
                testLevelBtn.SetActive(true);
            }
            else
            {
                testLevelBtn.SetActive(false);
            }
            superSaleBtn.SetActive(false);
        }

        public void ShowSuperSale()
        {
            Debug.Log("main scen show super sale");
            //check current levels
            if (UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.SuperSaleStartLevel])
            {
                // Advancing the sale or cooldown cycle first makes IsShowSuperSale reflect a sale
                // that has just started or just expired.
                SuperSaleManager.UpdateSuperSale();
                if (SuperSaleManager.IsShowSuperSale())
                {
                    Debug.Log("super sale active");
                    superSaleBtn.SetActive(true);
                    // The popup opens only after the daily spin, or when arriving from any scene
                    // other than LogoScene, and only while SuperSaleDisplayed is false. The button
                    // is shown in every case.
                    if(UserData.Instance.GetService().Spinned || GlobalVariables.fromScene != "LogoScene")
                    {
                        Debug.Log("Super sale displayed" + GlobalVariables.SuperSaleDisplayed);
                        if (!GlobalVariables.SuperSaleDisplayed)
                        {
                            Debug.Log("show super sale");
                            DialogManager.Instance.ShowDialog("SuperSaleDlg");
                        }
                    }
                    // Refreshes the button and countdown every second, starting after 0.2 s. The
                    // method is named by string, so renaming UpdateSuperSale stops the repeat
                    // without a compile error.
                    InvokeRepeating("UpdateSuperSale", 0.2f, 1);
                }
                else
                {
                    superSaleBtn.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Invoked repeatedly. When the sale is over it hides the button, and CancelInvoke stops
        /// every pending Invoke on this component, including this one.
        /// </summary>
        void UpdateSuperSale()
        {
            if (SuperSaleManager.IsShowSuperSale())
            {
                superSaleBtn.SetActive(true);
            }
            else
            {
                Debug.Log("super sale not available");
                superSaleBtn.SetActive(false);
                CancelInvoke();
            }
            // update remaining time
            DateTime saleStartTime = new DateTime(UserData.Instance.GetService().SaleStartTimeStamp);
            // Remaining ticks are the sale start plus SuperSaleTime seconds, minus now. For
            // example, if SuperSaleTime were 3600 and the sale began 30 minutes ago, the remainder
            // is 30 minutes.
            long diff = saleStartTime.AddSeconds(SuperSaleConfig.SuperSaleTime).Ticks - DateTime.Now.Ticks;
            if (diff > 0)
            {
                // Building a DateTime from the remaining ticks lets Hour, Minute and Second split
                // it, so 30 minutes prints as 00:30:00.
                DateTime dateTime = new DateTime(diff);
                remainTm.text = string.Format("{0:D2}", dateTime.Hour) + ":" + string.Format("{0:D2}", dateTime.Minute) + ":" + string.Format("{0:D2}", dateTime.Second);
            }
        }
        /// <summary>
        /// Reads Camera.main at call time, so it binds whichever camera is tagged MainCamera in the
        /// current scene.
        /// </summary>
        public void UpdateCamera()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
            GetComponent<Canvas>().sortingLayerName = "UI";
            GetComponent<Canvas>().sortingOrder = UIConfig.BaseUISortingOrder;
        }

        /// <summary>
        /// The Facebook login button lives at VerticalButtons/Facebook and is shown only while the
        /// player is not logged in.
        /// </summary>
        void UpdateFacebookBtns()
        {
            if (FacebookUtilities.Instance.CheckFacebookLogin())
            {
                transform.Find("VerticalButtons").Find("Facebook").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("VerticalButtons").Find("Facebook").gameObject.SetActive(true);
            }
        }

        void UpdateDailyBtn()
        {
            // Below the level at StartLevels[MinimumLevelOfDaily] the daily button is hidden; at
            // or above it, the button shows.
            if (UserData.Instance.GetService().Level < GameConfig.StartLevels[GameConfig.MinimumLevelOfDaily])
            {
                btnDaily.SetActive(false);
            }
            else
            {
                btnDaily.SetActive(true);
            }
        }
        /// <summary>
        /// Activates the menu and refreshes everything on it. It then builds the popup queue in
        /// priority order: update or version reward, welcome back, daily spin, super sale.
        /// </summary>
        public void ShowUI()
        {
            gameObject.SetActive(true);

            if (FacebookUtilities.Instance.CheckFacebookLogin())
            {
                FacebookUtilities.Instance.GetAllData();
            }
            // The mask blocks touches during the intro. PlayVerticalButtonsAnime turns it off when
            // its 0.5 s scale tween completes.
            TopCanvasManager.Instance.touchMask.SetActive(true);
            UpdateUI();

            // Makes the Play and DailyChallenge images take taps again.
            gameObject.transform.Find("VerticalButtons").Find("Play").GetComponent<Image>().raycastTarget = true;
            gameObject.transform.Find("VerticalButtons").Find("DailyChallenge").GetComponent<Image>().raycastTarget = true;


            if (UserData.Instance.GetService().Level < GameConfig.StartLevels[GameConfig.MinimumLevelOfDaily])
            {
                btnDaily.SetActive(false);
            }
            else
            {
                btnDaily.SetActive(true);
            }

            Functions.Instance.GetCalenderTextUpdate(calenMonth, calenDay);
            PlayVerticalButtonsAnime();
            // With a banner, the bottom buttons jump straight to the banner height with no
            // slide-in. Without one, the slide-in's completion callback sets their final height.
            if (ElbeLorAdManager.Instance.bannerActive)
            {
                AdjustUIForBannerAd();
            }
            else
            {
                PlayBtmButtonsAnime();
            }
            ShowHideSpin();
            CheckMessages();
            CheckAchievement();
            // On arrival from LogoScene, a pending UpdateDlg takes precedence and suppresses the
            // version-reward check for this call.
            if (GlobalVariables.fromScene == "LogoScene")
            {
                if (GlobalVariables.ShowUpdate)
                {
                    GlobalVariables.ShowUpdate = false;
                    GlobalVariables.DialogOpenList.Enqueue("UpdateDlg");
                }
                else
                {
                    Debug.Log("find previous version " + UserData.Instance.GetService().PreviousVersion);
                    Debug.Log("find curren version " + GeneralConfig.Version);
                    // PreviousVersion is updated before queuing, so RewardUpdateDlg is queued once
                    // per version increase, and only when updateText is non-empty.
                    if (UserData.Instance.GetService().PreviousVersion < GeneralConfig.Version && GlobalVariables.updateText != string.Empty)
                    {
                        UserData.Instance.GetService().PreviousVersion = GeneralConfig.Version;
                        GlobalVariables.DialogOpenList.Enqueue("RewardUpdateDlg");
                    }
                }
                Debug.Log("IOS_DisplayVersionUpdateRate " +UserData.Instance.GetService().IOS_DisplayVersionUpdateRate);
            }

            int leaveDay = TimeManager.GetLeaveDay();
            Debug.Log("leave day " + leaveDay);
            // For example, three days away could map to a reward tier; zero means no tier was
            // reached (see GetNotificationRewardDay).
            GlobalVariables.RewardRecallDay = NotificationManager.GetNotificationRewardDay(leaveDay);
            Debug.Log("main scene start reward leave day " + GlobalVariables.RewardRecallDay);
            // RewardRecallReceived keeps WelcomeBackDlg from being queued again for as long as the
            // flag stays true.
            if (GlobalVariables.RewardRecallDay > 0 && GlobalVariables.RewardRecallReceived == false)
            {
                GlobalVariables.RewardRecallReceived = true;
                GlobalVariables.DialogOpenList.Enqueue("WelcomeBackDlg");
            }

            Debug.Log("spinned " + UserData.Instance.GetService().Spinned);
            // Same rule as ShowHideSpin's level and spin checks, but FirstTimeShownSpin is ignored
            // here.
            if (!UserData.Instance.GetService().Spinned && UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.MinimumLevelOfSpin])
            {
                Debug.Log("enqueue DailySpinDlg");
                GlobalVariables.DialogOpenList.Enqueue("DailySpinDlg");
            }


            // Same super sale flow as ShowSuperSale, except the popup is queued behind the others
            // instead of opened directly.
            if (UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.SuperSaleStartLevel])
            {
                SuperSaleManager.UpdateSuperSale();
                if (SuperSaleManager.IsShowSuperSale())
                {
                    Debug.Log("show super sale");
                    if (UserData.Instance.GetService().Spinned || GlobalVariables.fromScene != "LogoScene")
                    {
                        if (!GlobalVariables.SuperSaleDisplayed)
                        {
                            GlobalVariables.DialogOpenList.Enqueue("SuperSaleDlg");
                        }
                    }
                    superSaleBtn.SetActive(true);
                    InvokeRepeating("UpdateSuperSale", 0.2f, 1);
                }
                else
                { 
                    Debug.Log("not show super sale");
                    superSaleBtn.SetActive(false);
                }
            }

            foreach (var item in GlobalVariables.DialogOpenList)
            {
                Debug.Log("Show Dialog " + item);
            }

            // Only the head of the queue is opened from here, and it is dequeued when the 0.6 s
            // timer fires rather than now. Later entries stay in DialogOpenList.
            if (GlobalVariables.DialogOpenList.Count > 0)
            {
                Timer.Schedule(this, 0.6f, () =>
                {
                    DialogManager.Instance.ShowDialog(GlobalVariables.DialogOpenList.Dequeue());
                });

            }
        }

        /// <summary>
        /// Uses the current scale as the target, collapses to zero and grows back over 0.5 s with
        /// OutCubic easing. Completion releases the touch mask.
        /// </summary>
        void PlayVerticalButtonsAnime()
        {
            Vector3 scaleAnime = verticalButtons.transform.localScale;
            verticalButtons.transform.localScale = Vector3.zero;
            verticalButtons.transform.DOScale(scaleAnime, 0.5f).SetEase(Ease.OutCubic).OnComplete(delegate {
                TopCanvasManager.Instance.touchMask.SetActive(false);
            });
        }

        void PlayBtmButtonsAnime()
        {
            // Works in world space: x is forced to 0 and the buttons start 8 units lower, then
            // tween back over 0.5 s. The completion callback then overrides the local y for the
            // banner state.
            Vector3 posAnime = bottomButtons.transform.position;
            bottomButtons.transform.position = new Vector3(0, posAnime.y - 8f, posAnime.z);
            TweenCallback completeCallBack = delegate {
                if (ElbeLorAdManager.Instance.bannerActive)
                {
                    AdjustUIForBannerAd();
                }
                else
                {
                    ResetUIForBannerAd();
                }
                };
            bottomButtons.transform.DOMove(posAnime, 0.5f, false).SetEase(Ease.OutCubic).
                OnComplete(completeCallBack);
        }
        /// <summary>
        /// The event handler for both subscribed events.
        /// </summary>
        public void UpdateUI()
        {
            coin.text = UserData.Instance.GetService().Coin.ToString();
            UpdateButtons();
        }

        void UpdateButtons()
        {
            UpdateFacebookBtns();
            UpdateDailyBtn();
        }
        public void HideUI()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets a normal game. The 0.6 s delay lets the fade-out play before GameScene loads and
        /// fromScene is set.
        /// </summary>
        public void PlayBtnClicked()
        {
            GameLogic.Instance.Type = GameLogic.GameType.Normal;
            Debug.Log("play button clicked");
            Transition.Instance.GetComponent<Transition>().PlayFadeOutAnim();
            Timer.Schedule(this, 0.6f, () =>
            {
                GlobalVariables.fromScene = "MainScene";
                SceneManager.LoadScene("GameScene");
            });
        }

        /// <summary>
        /// Starts today's challenge when it is still open and its level file exists; otherwise it
        /// shows UpdateDlg or DailyCompleteDlg. If none of the conditions below hold, nothing
        /// happens.
        /// </summary>
        public void BtnDailyChallengeClicked()
        {
            Functions.Instance.UmengAnalysis("DailyChalangeBtnClick");
            if (!(UserData.Instance.GetService().IfDailyCompleted))
            {
                // Passes when the last login year is earlier, or when neither month nor year is
                // later than today. For example, a last login in month 12 of the previous year,
                // with today in month 1, passes through the year test.
                if (UserData.Instance.GetService().LastLoginYear < System.DateTime.Today.Year ||
                    ((UserData.Instance.GetService().LastLoginMonth <= System.DateTime.Today.Month) && UserData.Instance.GetService().LastLoginYear <= System.DateTime.Today.Year))
                {
                    // MonthlyProgress holds the day-of-month numbers already played, so today's
                    // day being present means today is done.
                    if (!UserData.Instance.GetService().MonthlyProgress.Contains(System.DateTime.Today.Day))
                    {
                        //generate filename
                        var filename = LevelManager.Instance.GetChallengeLevelFileName();

                        // check daily level available
                        LevelData levelData = LevelManager.Instance.ReadDailyData(filename);
                        // A missing daily level file opens the update prompt.
                        if (levelData == null)
                        {
                            DialogManager.Instance.ShowDialog("UpdateDlg");
                        }
                        else
                        {
                            GameLogic.Instance.Type = GameLogic.GameType.DailyChallenge;
                            Debug.Log("play button clicked");
                            Transition.Instance.GetComponent<Transition>().PlayFadeOutAnim();
                            Timer.Schedule(this, 0.6f, () =>
                            {
                                GlobalVariables.fromScene = "DailyScene";
                                SceneManager.LoadScene("GameScene");
                            });
                        }
                        // Returning here skips the completion check below, whether the level
                        // started or UpdateDlg opened.
                        return;
                    }

                }
            }
            // This block also catches a challenge that is unfinished but whose date checks failed,
            // or whose day is already in MonthlyProgress.
            if (UserData.Instance.GetService().IfDailyCompleted ||
                   (UserData.Instance.GetService().LastLoginMonth > System.DateTime.Today.Month && UserData.Instance.GetService().LastLoginYear == System.DateTime.Today.Year) ||
                   (UserData.Instance.GetService().LastLoginYear > System.DateTime.Today.Year) ||
                   (UserData.Instance.GetService().MonthlyProgress.Contains(System.DateTime.Today.Day)))
            {
                DialogManager.Instance.ShowDialog("DailyCompleteDlg");
            }
        }


        public void BtnInboxClicked()
        {
            Debug.Log("BtnInboxClicked");
            DialogManager.Instance.ShowDialog("InboxDlg");
        }
        public void BtnSettingClicked()
        {
            Debug.Log("BtnSettingClicked");
            DialogManager.Instance.ShowDialog("MainSettingDlg");
        }

        public void BtnShopClicked()
        {
            Debug.Log("BtnShopClicked");
            DialogManager.Instance.ShowDialog("ShopDlg");
        }

        public void BtnAchievementClicked()
        {
            DialogManager.Instance.ShowDialog("AchievementDlg");
        }



        public void BtnFacebookClicked()
        {
            Debug.Log("FacebookButtonClicked.");
            FacebookUtilities.Instance.LoginWithFacebook();
        }

        public void BtnFriendsClicked()
        {
            // Logged-in players see the friend list; others are sent into the login flow instead.
            bool isLoggedFacebook = FacebookUtilities.Instance.CheckFacebookLogin();
            if (isLoggedFacebook)
            {
                DialogManager.Instance.ShowDialog("FriendListDlg");
            }
            else
            {
                FacebookUtilities.Instance.LoginWithFacebook();
            }
        }

        public void AdjustUIForBannerAd()
        {
            Debug.Log("AdjustUIForBannerAd");
            float x = bottomButtons.transform.GetComponent<RectTransform>().localPosition.x;
            float z = bottomButtons.transform.GetComponent<RectTransform>().localPosition.z;
            // Banner layout uses a fixed local y of -480 and keeps x and z.
            float y = -480f;
            bottomButtons.transform.GetComponent<RectTransform>().localPosition = new Vector3(x, y, z);
        }

        public void ResetUIForBannerAd()
        {
            Debug.Log("ResetUIForBannerAd");
            float x = bottomButtons.transform.GetComponent<RectTransform>().localPosition.x;
            float z = bottomButtons.transform.GetComponent<RectTransform>().localPosition.z;
            float y = 0;

            // 0.5625 is the width-to-height ratio of 9:16. Screens wider than that use a fixed
            // -552.
            if (Screen.width * 1.0f / Screen.height > 0.5625f)
            {
                y = -552;
            }
            else
            {
                // Taller screens sit lower: at a ratio of 1080/2340 ≈ 0.4615, y = -360 / 0.4615 +
                // 88 ≈ -692. At exactly 0.5625 the formula gives -552, matching the other branch.
                y = -360 / (Screen.width * 1.0f / Screen.height) + 88;
            }
            bottomButtons.transform.GetComponent<RectTransform>().localPosition = new Vector3(x, y, z);
        }

        public void ShowHideSpin()
        {
            Debug.Log(UserData.Instance.GetService().Spinned.ToString());
            Debug.Log(GameConfig.StartLevels[GameConfig.MinimumLevelOfSpin].ToString());


            // Shown only when the player has not spun today, the level is strictly above
            // StartLevels[MinimumLevelOfSpin], spin is assigned, and FirstTimeShownSpin is false.
            if (!UserData.Instance.GetService().Spinned &&
                UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.MinimumLevelOfSpin] &&
                spin != null && spin.gameObject != null && !GlobalVariables.FirstTimeShownSpin)
            {
                spin.gameObject.SetActive(true);
            }
            else
            {
                spin.gameObject.SetActive(false);
            }
        }

        public void BtnSpinClicked()
        {
            DialogManager.Instance.ShowDialog("DailySpinDlg");
        }
        // These for develop test
        public void BtnCheckLevelClicked()
        {
            LevelManager.Instance.CheckLevels();
        }

        public void SuperSaleBtnClicked()
        {
            Debug.Log("SuperSaleBtnClicked");
            DialogManager.Instance.ShowDialog("SuperSaleDlg");
        }

        /// <summary>
        /// Changes only the label. The next UpdateUI writes the stored coin count back.
        /// </summary>
        public void SetCoin(int num)
        {
            coin.text = num.ToString();
        }

        public void CheckAchievement()
        {
            // After the achievement tutorial, the "new" tag is hidden and the button's material is
            // cleared.
            if (UserData.Instance.GetService().AchievementTutorial)
            {
                btnAchievement.transform.Find("TagNew").gameObject.SetActive(false);
                btnAchievement.GetComponent<Image>().material = null;
            }
            // The red dot shows when AchievementManager reports a positive count.
            int count = AchievementManager.Instance.CheckAchievement();
            if (count > 0)
            {
                btnAchievement.transform.Find("RedPoint").gameObject.SetActive(true);
            }
            else
            {
                btnAchievement.transform.Find("RedPoint").gameObject.SetActive(false);
            }
        }

        public void CheckMessages()
        {
            // When the player is not logged in, or the Facebook helper is missing, the inbox badge
            // is left as it was.
            if(FacebookUtilities.Instance != null)
            {
                if (FacebookUtilities.Instance.CheckFacebookLogin())
                {
                    int count = FacebookUtilities.Instance.messages.Count;
                    if (count > 0)
                    {
                        btnInbox.transform.Find("RedPoint").gameObject.SetActive(true);

                        // The badge shows the message count, and the text is emptied when there
                        // are none.
                        btnInbox.transform.Find("MessageNum").GetComponent<Text>().text = count.ToString();
                    }
                    else
                    {
                        btnInbox.transform.Find("RedPoint").gameObject.SetActive(false);

                        btnInbox.transform.Find("MessageNum").GetComponent<Text>().text = string.Empty;
                    }
                }
            }

        }

        /// <summary>
        /// Removes the same delegate instance from both events that Awake subscribed it to.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.Instance.StopListening(Constants.FacebookStatusChanged, eventListener);
            EventManager.Instance.StopListening(Constants.UserDataChanged, eventListener);
        }
    }
}
