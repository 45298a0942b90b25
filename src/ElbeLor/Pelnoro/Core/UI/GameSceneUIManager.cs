/*
 * Runs the in-game HUD canvas: level and coin labels, the hint button with its discount countdown,
 * the reward video, super-sale and prize buttons, and a butterfly progress bar used outside the
 * normal game type. Awake publishes the one instance through the static Instance. Start reparents
 * and hides the canvas, caches its buttons, fills the labels and starts once-a-second pollers for
 * the video button and the hint discount. ShowUI later shows the canvas, places the bottom buttons
 * around a banner ad and, outside normal mode, subscribes UpdateProgressBar to the butterfly
 * event; OnDisable removes that subscription. Coins, levels and discount fields are read from and
 * written back to the shared user service.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using static GameLogic;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class GameSceneUIManager : UnityEngine.MonoBehaviour
    {




        public Text levelLabel;
        public Text coinLabel;
        public GameObject prizeBtn;
        public GameObject rewardVideoBtn;
        public GameObject superSaleBtn;


        public GameObject hintBtn;
        public GameObject shuffleBtn;
        public GameObject topCoinImg;
        public GameObject availableLight;
        public GameObject settingBtnBg;
        /// <summary>
        /// Bar image whose fillAmount shows collected butterflies as a share of the level's
        /// answers, from 0 to 1.
        /// </summary>
        public Image fillImg;
        /// <summary>
        /// Parent of children named Stage1 to Stage3, each holding a Text and a Finished child; the
        /// progress bar methods look them up by these names.
        /// </summary>
        public GameObject dailyProgressBar;

        public Text chapterThemeText;
        public Text discountedPrice;
        public Text discountTime;
        public Text remainText;
        public Text levelText;


        /// <summary>
        /// Seconds since the last mouse press, counted up in Update and reset on a press and in
        /// ShowUI; at one second the hint button effect starts.
        /// </summary>
        private float idleTime;
        /// <summary>
        /// Keeps Update from restarting the hint punch tween on every frame once idleTime has
        /// passed one second.
        /// </summary>
        private bool showingHintBtnEffect = false;
        #region PROGRESS_BAR
        //Progress Bar
        private UnityEngine.Events.UnityAction eventListener;

        /// <summary>
        /// Filled in Start while the canvas is still active, so it holds the buttons found under
        /// the canvas at that point; the toggle methods act on the Image of each.
        /// </summary>
        private UnityEngine.UI.Button[] gameSceneButtons;

        private int currBin = 0;
        /// <summary>
        /// Butterfly count needed for each of the three stages, rebuilt by InitProgressBar and read
        /// by UpdateProgressBar.
        /// </summary>
        public int[] requiredBeans;
        public GameObject[] stageObjects;
        public Text[] butterFlyTexts;
        #endregion


        [UnityEngine.HideInInspector]
        public bool prizeShowing = false;
        private float bottomBtnOriginY;

        /// <summary>
        /// Set in Awake; if several managers exist, the one that woke last is the one returned.
        /// </summary>
        private static GameSceneUIManager instance = null;
        public static GameSceneUIManager Instance
        {
            get
            {
                return GameSceneUIManager.instance;
            }
        }

        /// <summary>
        /// Awake runs before any Start, so other scripts can use Instance in their own Start.
        /// </summary>
        void Awake()
        {
            instance = this;

            eventListener = UpdateProgressBar;

        }

        public void UpdateCoin()
        {
            coinLabel.text = UserData.Instance.GetService().Coin.ToString();
        }

        /// <summary>
        /// Draws the canvas through the main camera on the UI sorting layer at the base sorting
        /// order from the UI configuration.
        /// </summary>
        public void UpdateCamera()
        {
            UnityEngine.GameObject canvasGameObj = this.gameObject;

            canvasGameObj.GetComponent<UnityEngine.Canvas>().worldCamera = UnityEngine.Camera.main;
            canvasGameObj.GetComponent<UnityEngine.Canvas>().sortingLayerName = "UI";
            canvasGameObj.GetComponent<UnityEngine.Canvas>().sortingOrder = UIConfig.BaseUISortingOrder;
        }


        // Use this for initialization
        void Start()
        {

            // GameObject.Find returns null when no active object is named UI, and reading
            // transform from it then throws.
            this.gameObject.transform.SetParent(GameObject.Find("UI").transform);


            // SetParent keeps the world position by default, which changes local scale and
            // position, so both are set back to fixed values here.
            this.gameObject.transform.GetComponent<UnityEngine.RectTransform>().localScale = new UnityEngine.Vector3(1, 1, 1);
            this.gameObject.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(0, 0, 1);


            // The buttons are cached before the canvas is hidden; the canvas stays hidden until
            // ShowUI.
            gameSceneButtons = this.gameObject.GetComponentsInChildren<UnityEngine.UI.Button>();
            this.gameObject.SetActive(false);

            superSaleBtn.SetActive(false);

            prizeShowing = false;


            UnityEngine.Debug.Log("user coin " + UserData.Instance.GetService().Coin);
            UnityEngine.Debug.Log("user level " + UserData.Instance.GetService().Level);



            levelLabel.text = "Level " + UserData.Instance.GetService().CurrentLevel.ToString();
            UpdateCoin();
            UnityEngine.Debug.Log("chapter " + UserData.Instance.GetService().CurrentChapter);

            bottomBtnOriginY = prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.y;


            UpdateUI();

            ShowRewardVideoBtn();

            // Both pollers run once a second after a 0.2 s delay.
            InvokeRepeating("UpdateVideo", 0.2f, 1f);
            // The methods are named by strings, so renaming UpdateVideo or UpdateHint stops these
            // pollers without any compile error.
            InvokeRepeating("UpdateHint", 0.2f, 1f);

        }



        #region HINT_SUPERSALE

        /// <summary>
        /// Polled every second. The remaining time is start plus duration minus now, in ticks. For
        /// example, a start at 10:00:00 with a duration of 300 s, checked at 10:03:20, leaves 100 s
        /// and shows 01:40. With all three fields at zero the start is year one, so the time left
        /// is negative and the else branch shows the full price.
        /// </summary>
        public void UpdateHint() 
        {

            // A start time later than the current clock is taken as invalid, and the discount is
            // cleared at once.
            if (UserData.Instance.GetService().HintDiscountInitTime > System.DateTime.Now.Ticks)
            {
                UserData.Instance.GetService().HintDiscountAmount = 0;
                UserData.Instance.GetService().HintDiscountDuration = 0;
                UserData.Instance.GetService().HintDiscountInitTime = 0;

                discountTime.gameObject.SetActive(false);
                discountedPrice.text = GameConfig.Prices[GameConfig.HintPrice].ToString();

            }



            System.DateTime discountStart = new System.DateTime(UserData.Instance.GetService().HintDiscountInitTime);
            long timeLeft = (discountStart.AddSeconds(UserData.Instance.GetService().HintDiscountDuration).Ticks - System.DateTime.Now.Ticks); 


        

            if (timeLeft > 0)
            {
                discountTime.gameObject.SetActive(true);
                // The tick count is read as a date from year one, so Minute and Second give the
                // remainder. For example, 100 s (1,000,000,000 ticks) becomes 00:01:40.
                System.DateTime dateTime = new System.DateTime(timeLeft);
                discountTime.text = (string.Format("{0:D2}", dateTime.Minute) + ":" + string.Format("{0:D2}", dateTime.Second));
            }
            else
            {
                // An expired or missing discount clears all three fields, so UpdateHintPrice and
                // HintBtnClicked then work with the full price.
                discountTime.gameObject.SetActive(false);

                UserData.Instance.GetService().HintDiscountAmount = 0;
                UserData.Instance.GetService().HintDiscountDuration = 0;
                UserData.Instance.GetService().HintDiscountInitTime =0;

                discountedPrice.text = GameConfig.Prices[GameConfig.HintPrice].ToString();

            }


       
        }

        /// <summary>
        /// The sale is offered only above the configured start level. Its state is refreshed first,
        /// then the button and the UpdateSuperSale poller are started while the sale is on.
        /// </summary>
        public void ShowSuperSale()
        {
            UnityEngine.Debug.Log("game scene ShowSuperSale");

            superSaleBtn.SetActive(false);

            if (UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.SuperSaleStartLevel])
            {
                SuperSaleManager.UpdateSuperSale();

                if (SuperSaleManager.IsShowSuperSale())
                {

                    // The dialog opens only while this global flag is false. The button below is
                    // shown either way.
                    if (!GlobalVariables.SuperSaleDisplayed)
                    {
                        DialogManager.Instance.ShowDialog("SuperSaleDlg");
                    }

                    superSaleBtn.SetActive(true);
                    // This poller cancels itself once the sale ends.
                    InvokeRepeating("UpdateSuperSale", 0.2f, 1f);
                }
                else
                {

                    superSaleBtn.SetActive(false);
                }
            }






        }

        #endregion




        /// <summary>
        /// Refreshes the coin label and the hint price, which reflects any discount.
        /// </summary>
        private void UpdateUI()
        {

            UpdateCoin();


            UpdateHintPrice();
        }

        /// <summary>
        /// Formats HintDiscountTime seconds as unpadded minutes and seconds padded to two digits.
        /// For example, 125 gives 2:05 and 600 gives 10:0 followed by 0, that is 10:00.
        /// </summary>
        public void UpdateDiscountTime()
        {
            int totalSec = UserData.Instance.GetService().HintDiscountTime;
            int sec = totalSec % 60;
            if (sec < 10)
            {
                discountTime.text = (UserData.Instance.GetService().HintDiscountTime / 60) + ":0" + sec;
            }
            else
            {
                discountTime.text = (UserData.Instance.GetService().HintDiscountTime / 60) + ":" + sec;
            }

        } 

        /// <summary>
        /// Chooses between full and discounted price by checking HintDiscountTime against zero, not
        /// the discount amount.
        /// </summary>
        public void ShowOrHideCountDown()
        {
            if (UserData.Instance.GetService().HintDiscountTime == 0)
            {
                discountedPrice.text = GameConfig.Prices[GameConfig.HintPrice].ToString();
                discountTime.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Debug.Log(UserData.Instance.GetService().HintDiscountAmount);
                // The discount is a percentage, rounded down as in HintBtnClicked. For example,
                // price 100 and discount 20 give 100 * 80 / 100 = 80.
                discountedPrice.text = (GameConfig.Prices[GameConfig.HintPrice] * (100 - UserData.Instance.GetService().HintDiscountAmount) / 100).ToString();
                discountTime.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Order of steps: activate the canvas, refresh labels, place buttons for the banner state,
        /// reset the idle tracking, then style the HUD for the game type.
        /// </summary>
        public void ShowUI()
        {



            this.gameObject.SetActive(true);
            UpdateUI();



            if (ElbeLorAdManager.Instance.bannerActive)
            {
                UnityEngine.Debug.Log("banner active adust");
                AdjustUIForBannerAd();
            }
            else
            {
                ResetUIForBannerAd();
            }


   
            // Restarts the idle count so the hint effect waits a fresh second after the HUD
            // appears.
            this.idleTime = 0;
            this.showingHintBtnEffect = false;



            if (GameLogic.Instance.Type == GameType.Normal)
            {
                // Normal mode shows the settings background and level text at alpha 1. The other
                // branch keeps them active but sets alpha to 0, and shows the progress bar
                // instead.
                settingBtnBg.GetComponent<Image>().color = new UnityEngine.Color(255,255,255,1);
                levelText.color = new UnityEngine.Color(255, 255, 255, 1);
                dailyProgressBar.SetActive(false);
            }
            else
            {
                settingBtnBg.GetComponent<Image>().color = new UnityEngine.Color(255, 255, 255, 0);
                levelText.color = new UnityEngine.Color(255, 255, 255, 0);
                dailyProgressBar.SetActive(true);



                // Each ShowUI outside normal mode subscribes the stored listener. HideUI
                // deactivates the canvas, which triggers OnDisable, and that unsubscribes it, so
                // show and hide cycles stay paired.
                EventManager.Instance.StartListening(Constants.ButterflyFlyComplete, eventListener);

            }


        }

        /// <summary>
        /// Integer division rounds down. For example, a price of 75 with a 30 discount gives 75 *
        /// 70 / 100 = 52, and a discount of 0 leaves the full price.
        /// </summary>
        public void UpdateHintPrice()
        {
            discountedPrice.text = (GameConfig.Prices[GameConfig.HintPrice] * (100 - UserData.Instance.GetService().HintDiscountAmount) / 100).ToString();
        }

        public void HideUI()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called once from Start. It does not check RewardVideoTutorialFinished, so UpdateVideo
        /// can hide the button again on its first run 0.2 s later.
        /// </summary>
        public void ShowRewardVideoBtn()
        {

            if (ElbeLorAdManager.Instance.IsRewardVideoLoaded() &&  UserData.Instance.GetService().Level >= GameConfig.StartLevels[GameConfig.RewardVideoStartLevel])
            {
                UnityEngine.Debug.Log("has video");
                rewardVideoBtn.SetActive(true);
            }
            else
            {
                UnityEngine.Debug.Log("has no video");
                rewardVideoBtn.SetActive(false);
            }

        }


        /// <summary>
        /// prizeShowing stops repeated calls from stacking tweens. The button pulses to 1.05 scale
        /// and back every 0.8 s, and the light turns one full revolution every 12 s.
        /// </summary>
        public void DisplayPrizeAnim()
        {
            if (!prizeShowing)
            {
                UnityEngine.Debug.Log("find enough extra word");


                System.Collections.Hashtable hash = new System.Collections.Hashtable();
                hash.Add("scale", new UnityEngine.Vector3(1.05f, 1.05f, 1f));
                hash.Add("time", 0.8f);
                hash.Add("easeType", iTween.EaseType.easeInOutQuad);
                hash.Add("loopType", iTween.LoopType.pingPong);
                iTween.ScaleTo(prizeBtn, hash);

                availableLight.SetActive(true);

                System.Collections.Hashtable hash2 = new System.Collections.Hashtable();
                hash2.Add("z", -1);
                hash2.Add("time", 12);
                hash2.Add("easeType", iTween.EaseType.linear);
                hash2.Add("loopType", "loop");

                iTween.RotateBy(availableLight, hash2);
                prizeShowing = true;
            }
        }

        /// <summary>
        /// prizeShowing stays true here, so DisplayPrizeAnim will not restart the tweens until that
        /// public flag is cleared.
        /// </summary>
        public void StopPrizeAnim()
        {
            iTween.Stop(prizeBtn);
            iTween.Stop(availableLight);
            availableLight.SetActive(false);
        }






        public void SetChapter()
        {
            UnityEngine.Debug.Log(UserData.Instance.GetService().CurrentChapter.ToString());
            // Chapters count from 1 and the theme array from 0, so chapter 1 reads index 0.
            chapterThemeText.text = GameConfig.ChapterThemes[UserData.Instance.GetService().CurrentChapter - 1];
        }

        public void SetLevel(int level)
        {
            levelLabel.text = "Level " + level.ToString();
        }

        public void SetCoin(int coin)
        {
            coinLabel.text = coin.ToString();
        }


        public void SettingBtnClicked()
        {
            UnityEngine.Debug.Log("setting btn clicked");

            DialogManager.Instance.ShowDialog("GameSettingDlg");

        }

        public void BuyCoinBtnClicked()
        {
            UnityEngine.Debug.Log("BuyCoinBtnClicked");
            DialogManager.Instance.ShowDialog("ShopDlg");

        }

        public void PrizeBtnClicked()
        {
            UnityEngine.Debug.Log("Prize btn clicked");
            DialogManager.Instance.ShowDialog("PrizeDlg");


        }


        public void ShuffleBtnClicked()
        {
            UnityEngine.Debug.Log("shuffle btn clicked");
            Pan.Instance.Shuffle();

        }

        public void SuperSaleBtnClicked()
        {
            UnityEngine.Debug.Log("SuperSaleBtnClicked");
            DialogManager.Instance.ShowDialog("SuperSaleDlg");

        }

        public void AskFriendClicked()
        {
        }


        public void RewardVideoBtnClicked()
        {

            DialogManager.Instance.ShowDialog("RewardVideoDlg");

        }

        /// <summary>
        /// Plays the fade-out on the object tagged Transition, then after 0.6 s records GameScene
        /// as the origin and loads ChapterScene.
        /// </summary>
        public void ThemeBtnClicked()
        {
            UnityEngine.GameObject go = GameObject.FindGameObjectWithTag("Transition");
            go.GetComponent<Transition>().PlayFadeOutAnim();
            Timer.Schedule(this, 0.6f, () =>
            {
                GlobalVariables.fromScene = "GameScene";
                UnityEngine.SceneManagement.SceneManager.LoadScene("ChapterScene");
            });

        

        }


        /// <summary>
        /// During tutorial step 2 the hint is free: no coins are taken, the discount is zeroed, the
        /// normal button look is restored and the tutorial is closed. Otherwise the price is price
        /// * (100 - discount) / 100, and the same formula is used for both the check and the
        /// deduction. For example, a price of 100 with no discount and 90 coins opens the shop
        /// instead.
        /// </summary>
        public void HintBtnClicked()
        {

            if (TutorialManager.Instance != null && TutorialManager.Instance.CheckCurrentTutorial(2)) 
            {
                WordRegion.Instance.ShowHint(); 
                UserData.Instance.GetService().HintDiscountAmount = 0;
                ShowFreeHint(false);
                TutorialManager.Instance.FinishTutorial();
                return; 
            }

      



            int discountAmount = UserData.Instance.GetService().HintDiscountAmount;

            if (UserData.Instance.GetService().Coin >= GameConfig.Prices[GameConfig.HintPrice] * (100 - discountAmount) / 100)
            {

        


                UserData.Instance.GetService().Coin -= GameConfig.Prices[GameConfig.HintPrice] * (100 - discountAmount) / 100;

                UserData.Instance.GetService().HintUsedCount++;
            
                Umeng.GA.Use("hint",1, 80);


                // Writes through the static instance rather than this; with a single manager they
                // are the same object.
                GameSceneUIManager.instance.coinLabel.text = UserData.Instance.GetService().Coin.ToString();

                WordRegion.Instance.ShowHint();

                AchievementManager.Instance.AchievementProgressForward(Constants.TypeHintUsed, 1);
            }
            else
            {
                UnityEngine.Debug.Log("not enough coin");

                DialogManager.Instance.ShowDialog("ShopDlg");
            }




        }


        /// <summary>
        /// With a banner showing, the prize button, its light and the reward video button all move
        /// to y = -480. The light also takes the prize button's x and z, while the video button
        /// keeps its own.
        /// </summary>
        public void AdjustUIForBannerAd()
        {

            float x = prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.x;
            float z = prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.z;
            float y;

            y = -480;

            prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);
            availableLight.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);



            x = rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.x;
            z = rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.z;
            rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);
        }

        /// <summary>
        /// Without a banner, y depends on the aspect ratio. Screens wider than 9:16 use -552.
        /// Taller ones use -360 / aspect + 88: at exactly 9:16 (0.5625) that gives -640 + 88 =
        /// -552, matching the other branch, and at 1080x2340 (about 0.4615) it gives about -780 +
        /// 88 = -692.
        /// </summary>
        public void ResetUIForBannerAd()
        {
            float x = prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.x;
            float z = prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.z;
            float y = 0;

            float aspectRatio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
            if (aspectRatio > 9.0f / 16.0f)
            {
                y = -552f;
            }
            else
            {
                y = -360f / aspectRatio + 88;
            }





            prizeBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);
            availableLight.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);





            x = rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.x;
            z = rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition.z;

            rewardVideoBtn.transform.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(x, y, z);
        }

        /// <summary>
        /// Polled every second. It shows the video button only when a video is loaded, the level
        /// has reached the start level and the reward video tutorial is finished.
        /// </summary>
        private void UpdateVideo()
        {

            if (ElbeLorAdManager.Instance.IsRewardVideoLoaded() && UserData.Instance.GetService().Level >= GameConfig.StartLevels[GameConfig.RewardVideoStartLevel] && UserData.Instance.GetService().RewardVideoTutorialFinished) 
            {
                instance.rewardVideoBtn.SetActive(true);
            }
            else
            {
                instance.rewardVideoBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Polled every second while a sale runs. The time left is SaleStartTimeStamp plus
        /// SuperSaleTime seconds minus now, shown as HH:MM:SS. For example, 2 h 5 min 9 s shows
        /// 02:05:09, and once the time left reaches zero the label is no longer updated.
        /// </summary>
        private void UpdateSuperSale()
        {
            if (SuperSaleManager.IsShowSuperSale())
            {
                superSaleBtn.SetActive(true);

            }
            else
            {

                superSaleBtn.SetActive(false);
                // Only this poller stops; UpdateVideo and UpdateHint keep running.
                CancelInvoke("UpdateSuperSale");
            }


            System.DateTime saleStartTime = new System.DateTime(UserData.Instance.GetService().SaleStartTimeStamp);
            long timeSpan = (saleStartTime.AddSeconds(SuperSaleConfig.SuperSaleTime).Ticks - (System.DateTime.Now.Ticks)); 
            if (timeSpan > 0)
            {
                System.DateTime dateTime = new System.DateTime(timeSpan);
                remainText.text = (string.Format("{0:D2}", dateTime.Hour) + ":" + string.Format("{0:D2}", dateTime.Minute) + ":" + string.Format("{0:D2}", dateTime.Second));


            }
        }


    #region Progress Bar
        /// <summary>
        /// Needs GameLogic's current level data. Stage i needs floor(answers * (0.3 + 0.2 * i))
        /// butterflies and is placed at x = needed / answers * 500. For example, 12 answers give 3,
        /// 6 and 8, placed at x 125, 250 and about 333.
        /// </summary>
        public void InitProgressBar()
        {
            requiredBeans = new int[3];
            stageObjects = new GameObject[3];
            butterFlyTexts = new Text[3];

            for (int i = 0; i < stageObjects.Length; i++)
            {
                stageObjects[i] = dailyProgressBar.transform.Find("Stage" + (i + 1)).gameObject;
                butterFlyTexts[i] = stageObjects[i].transform.Find("Text").GetComponent<Text>();
                int answersNum = GameLogic.Instance.LevelData.Answers.Length;
                int requiredButterfly = UnityEngine.Mathf.FloorToInt(answersNum * (0.3f + 0.2f * i));
                requiredBeans[i] = requiredButterfly;
                butterFlyTexts[i].text = requiredButterfly.ToString();
                UnityEngine.Vector3 stagePos = new UnityEngine.Vector3((float)requiredButterfly / (float)answersNum * (500.0f), stageObjects[i].transform.localPosition.y);

                stageObjects[i].transform.localPosition = stagePos;
            }

            UpdateProgressBar();
        }

        /// <summary>
        /// Relies on requiredBeans and stageObjects as filled by InitProgressBar. For example, with
        /// thresholds 3, 6 and 8 and 6 butterflies, stages 1 and 2 show Finished and stage 2 gets
        /// the punch.
        /// </summary>
        public void UpdateProgressBar()
        {
            bool playBeanSound = false; // true = butterfly audio, false = star fill audio
            int currentBeans = UserData.Instance.GetService().ButterflyNum;
            int answersNum = GameLogic.Instance.LevelData.Answers.Length;
            for (int i = stageObjects.Length - 1; i >= 0; i--)
            {
                GameObject butterflyIcon = dailyProgressBar.transform.Find("Stage" + (i + 1)).Find("Finished").gameObject;
                // Finished icons are only ever switched on here, never off.
                if (currentBeans >= requiredBeans[i])
                {
                    butterflyIcon.SetActive(true);
                }
                // The punch plays only when the count lands exactly on a threshold, not when it
                // passes one.
                if (currentBeans == requiredBeans[i])
                {
                    PunchScale(butterflyIcon);
                }
            }

            // If the count equals any threshold, the butterfly sound plays; otherwise the
            // star-fill sound plays.
            for (int i = 0; i < requiredBeans.Length; i++)
            {
                if (currentBeans == requiredBeans[i])
                {
                    playBeanSound = true;
                }
            }

            // Sound plays only when the bar will grow, so a repeated call at the same count stays
            // silent.
            if (fillImg.fillAmount < ((float)currentBeans / (float)answersNum))
            {
                PlayBarAudio(playBeanSound);
            }
            StartCoroutine(_updateBar(fillImg, fillImg.fillAmount, (float)currentBeans / (float)answersNum));


        }
        private void PunchScale(GameObject go)
        {
            System.Collections.Hashtable hs = new System.Collections.Hashtable();
            hs.Add("amount", new UnityEngine.Vector3(0.24f, 0.24f, 0f));
            hs.Add("time", 1.6f);
            iTween.PunchScale(go, hs);
        }

        private void PlayBarAudio(bool playBeanSound)
        {
            if (playBeanSound)
            {
                AudioManager.Instance.PlayAudioEffect("daily_butterfly_played");
            }
            else
            {
                AudioManager.Instance.PlayAudioEffect("daily_star_fill");
            }
        }

        /// <summary>
        /// Lerps from the starting fill to the target while t rises by 5 × fixedDeltaTime per
        /// physics step. At a 0.02 s step that is 0.1 per step, about 10 steps. The loop stops
        /// within 0.01 of the target, and when the target is not above the current fill it does not
        /// run, so the bar never shrinks here.
        /// </summary>
        System.Collections.IEnumerator _updateBar(Image fillImg, float currFill, float targetFill)
        {




            float t = 0;

            while (targetFill - fillImg.fillAmount > 0.01f)
            {
                fillImg.fillAmount = UnityEngine.Mathf.Lerp(currFill, targetFill, t);
                t += 5.0f * UnityEngine.Time.fixedDeltaTime;
                yield return new UnityEngine.WaitForFixedUpdate();
            }
            currBin = WordRegion.Instance.beanNum;
        }
    #endregion

        /// <summary>
        /// Turns raycastTarget on or off for the Image of each cached button, so taps pass through
        /// while the buttons stay visible.
        /// </summary>
        public void ToggleAllBtnClickEvents(bool isEnable)
        {
            UnityEngine.Debug.Log("Disable all GameUI btns");
            for (int i = 0; i < gameSceneButtons.Length; i++)
            {
                gameSceneButtons[i].GetComponent<Image>().raycastTarget = isEnable;
            }
        }

        /// <summary>
        /// Matches buttons by GameObject name and affects every cached button with that name.
        /// </summary>
        public void ToggleSelectBtnClickEvents(string name, bool isEnable)
        {
            for (int i = 0; i < gameSceneButtons.Length; i++)
            {
                if (gameSceneButtons[i].gameObject.name == name)
                {
                    gameSceneButtons[i].GetComponent<Image>().raycastTarget = isEnable;
                }
            }
        }

        /// <summary>
        /// The free-hint look swaps the sprite loaded from Resources and hides all children of the
        /// hint button; false restores the normal sprite and shows the children again.
        /// </summary>
        public void ShowFreeHint(bool isShow)
        {
            if (isShow)
            {
                hintBtn.GetComponent<Image>().sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Textures/Element2/freehint_1");
                for (int i = 0; i < hintBtn.transform.childCount; i++)
                {
                    hintBtn.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            else
            {
                hintBtn.GetComponent<Image>().sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Textures/GameScene/button_hint");
                for (int i = 0; i < hintBtn.transform.childCount; i++)
                {
                    hintBtn.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

        }

        void Update()
        {

            if (this.gameObject.activeSelf)
            {
                // The idle hint effect applies only when there is no Tutorial1 instance and the
                // player's Level is above 3.
                if (Tutorial1.Instance == null && UserData.Instance.GetService().Level > 3)
                {
                    // A mouse press stops the punch tween, resets the button scale, hides the
                    // effect and restarts the idle count.
                    if (UnityEngine.Input.GetMouseButtonDown(0))
                    {
                        UnityEngine.Debug.Log("Disable Button Effect");
                        this.showingHintBtnEffect = false;
                        hintBtn.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                        iTween.Stop(hintBtn);
                        hintBtn.GetComponent<ButtonUtilities>().ShowEffect(false);

                        idleTime = 0;

                    }
                    else
                    {

                        idleTime += UnityEngine.Time.deltaTime;

                    }

                    // After one idle second a looping punch is set up with a 13.8 s delay, so the
                    // first punch comes about 14.8 s after the last press.
                    if (idleTime >= 1.0f && !showingHintBtnEffect)
                    {
                        UnityEngine.Debug.Log("Current Idle Time: " + idleTime);
                        showingHintBtnEffect = true;

                        System.Collections.Hashtable hash = new System.Collections.Hashtable();
                        hash.Add("name", "hintBtnPunchScale");
                        hash.Add("amount", new UnityEngine.Vector3(0.1f, 0.1f, 0f));
                                                      
                        hash.Add("space", UnityEngine.Space.Self);
                                                      
                                                      



                        hash.Add("time", 1.2f);
                        hash.Add("delay", 13.8f);


                        hash.Add("loopType", iTween.LoopType.loop);


                        iTween.PunchScale(hintBtn, hash);
                        hintBtn.GetComponent<ButtonUtilities>().ShowEffect(true);
                    }
                }

            
            }
        }

        /// <summary>
        /// The level counter is CurrentLevel in normal mode and Level otherwise. Once it reaches
        /// the configured level, the method returns true even if the prize button stays hidden
        /// because the first extra word has not been triggered. The light and the animation start
        /// only when the words found meet the requirement for the current extra-word level.
        /// </summary>
        public bool IfShowExtraWordBtn()
        {
            bool isLevelAdded = false;

        
            int levelCounter = GameLogic.Instance.Type == GameType.Normal ? UserData.Instance.GetService().CurrentLevel : UserData.Instance.GetService().Level;

            if (levelCounter >= GameConfig.StartLevels[GameConfig.ExtraWordShowLevel])
            {
                if (UserData.Instance.GetService().FirstExtraWordTriggered)
                {
                    GameSceneUIManager.Instance.prizeBtn.SetActive(true);

                    int extraWordLevel = UserData.Instance.GetService().ExtraWordLevel;
                    if (UserData.Instance.GetService().LevelExtraWordFound >= ExtraWordConfig.GetRequiredWord(extraWordLevel))
                    {
                        availableLight.SetActive(true);
                        DisplayPrizeAnim();
                    }
                    else
                    {
                        availableLight.SetActive(false);
                    }


                }
                else
                {
                    prizeBtn.SetActive(false);
                    availableLight.SetActive(false);
 
                }
                isLevelAdded = true;
            }

            else
            {
                prizeBtn.SetActive(false);
                availableLight.SetActive(false);
                isLevelAdded = false;
            }


   

            return isLevelAdded;
        }

        void OnDisable()
        {
            // Mirrors ShowUI: only non-normal modes subscribed to the butterfly event, so only
            // they unsubscribe.
            if (GameLogic.Instance.Type == GameType.Normal)
            {

            }
            else
            {

                EventManager.Instance.StopListening(Constants.ButterflyFlyComplete, eventListener);

            }
       
        }


    }
}
