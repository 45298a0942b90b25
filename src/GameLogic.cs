/*
 * Runs one play session as a singleton that holds the last component to run Awake. StartGame loads
 * either the saved current level or the daily challenge file, and both paths pass the level data
 * to the pan and the word region. When a level is won, OnComplete updates the saved progress for
 * normal play, chooses a chapter or level win type, and schedules a win dialog. NextLevel then
 * decides whether an interstitial may show, fades out, loads the next level and fades back in. The
 * progress object from UserData.Instance.GetService() is shared state, so the order of its reads
 * and writes matters.
 */
using System;
using System.Collections.Generic;
using ElbeLor.GameEngine.Libs.Log;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using UnityEngine.UI;

//===== Game Game Logic =====
public class GameLogic : MonoBehaviour
{
    public enum GameState
    {
        Init,
        Run,
        Over,
    }

    /// <summary>
    /// Chooses which loader LoadLevelData calls and which win dialog OnComplete shows.
    /// </summary>
    public enum GameType
    {
        Normal,
        DailyChallenge,
    }

    public GameType Type = GameType.Normal;
    /// <summary>
    /// Update returns early when both this and tapToContinyeEnabled are false. NextLevel and
    /// EnableTouch set it back to true after 1.2 seconds, and ShowRateDlg clears it while the rate
    /// dialog waits.
    /// </summary>
    public bool touchEnabled = true;
    int chapter;
    int subChapter;
    int level;
    bool isGameComplete = false;
    LevelData levelData;
    public Text levelNameText;
    public GameObject fireworks;
    public GameObject fireWorksRoot;
    public List<GameObject> fireworksList;
    public bool tapToContinyeEnabled;
    public string winType;
    /// <summary>
    /// Refreshed on every level load from GameSceneUIManager.IfShowExtraWordBtn.
    /// </summary>
    public bool CollectExtraWord;
    /// <summary>
    /// Holds distinct answer word lengths. GetAnswersLength only adds lengths that are not yet
    /// present, so answers of lengths 3, 4, 4 and 5 add 3, 4 and 5.
    /// </summary>
    public List<int> WordsLength;
    /// <summary>
    /// Valid only after a level has loaded, because levelData is null until then.
    /// </summary>
    public int TotalAnswersInLevel { get { return levelData.Answers.Length; } }
    public LevelData LevelData { get { return levelData; } }

    static GameLogic instance;

    public static GameLogic Instance
    {
        get
        {
            return instance;
        }
    }


    /// <summary>
    /// Registers the singleton and creates the length list before StartGame runs. GameSceneManager
    /// schedules StartGame from its own Start.
    /// </summary>
    void Awake()
    {
        instance = this;
        WordsLength = new List<int>();
    }

   
    void Start()
    {
    }

    void Update()
    {
        // Mouse input is polled only while touch or tap-to-continue is enabled.
        if (!touchEnabled && !tapToContinyeEnabled)
        {
            return;
        }

        bool mouseDown = Input.GetMouseButtonDown(0);
        bool mouseUp = Input.GetMouseButtonUp(0);

        if (mouseDown)
        {
           
        }
        else if (mouseUp)
        {
        }
    }

    
	
  
    /// <summary>
    /// Loads the level first, so the daily progress bar is set up after the challenge data is in
    /// place.
    /// </summary>
    public void StartGame()
    {

        LoadLevelData();

        if(Instance.Type == GameType.DailyChallenge)
        {
            
            GameSceneUIManager.Instance.InitProgressBar();
        }
    }

    public void LoadLevelData()
    {
        if(Type == GameType.Normal)
        {
            int lv = UserData.Instance.GetService().CurrentLevel;
            LoadNormalLevel(lv);
        }
        else
        {
            string dailyLevel = LevelManager.Instance.GetChallengeLevelFileName();
            LoadDailyChallenge(dailyLevel);
        }
       
    }

    /// <summary>
    /// Marks the whole game as finished. It resets the current level and chapter to 1, puts Level
    /// one past the last level so it stays above every real level number, and saves before
    /// MoreComingDlg opens.
    /// </summary>
    public void PassCurrentGame()
    {
        UserData.Instance.GetService().CurrentLevel = 1;

        UserData.Instance.GetService().CurrentChapter = 1;
        UserData.Instance.GetService().HasSavedProgress = false;
        UserData.Instance.GetService().Level = GameConfig.TotalLevel + 1;
        UserData.Instance.GetService().Chapter = GameConfig.TotalChapter;

        UserData.Instance.GetService().AllLevelPassed = true;
        UserData.Instance.Save();
        DialogManager.Instance.ShowDialog("MoreComingDlg");

    }

    /// <summary>
    /// In normal play, ProcessNormalGameComplete runs before any dialog is scheduled, so progress
    /// and WinType are already updated. If AllLevelPassed is set, PassCurrentGame has already shown
    /// MoreComingDlg, and no win dialog follows.
    /// </summary>
    public void OnComplete()
    {
        if (Type == GameType.Normal)
        {
            ProcessNormalGameComplete();
            if (UserData.Instance.GetService().AllLevelPassed)
            {
                return;
            }

            // While a cheer is still showing, the win dialog waits 1.2 seconds instead of 1
            // second.
            if (!WordRegion.Instance.cheerDisplaying)
            {
                Timer.Schedule(this, 1f, () =>
                {
                     DialogManager.Instance.ShowDialog("GameWinDlg");
                });
            }
            else
            {
                Timer.Schedule(this, 1.2f, () =>
                {
                     DialogManager.Instance.ShowDialog("GameWinDlg");
                });
            }
           
        }
        else
        {
            Timer.Schedule(this, 0.6f, () =>
            {
                DialogManager.Instance.ShowDialog("DailyWinDlg");
            });
            // Today's day of the month is recorded right away, before the 0.6 second dialog delay
            // ends.
            UserData.Instance.GetService().MonthlyProgress.Add(DateTime.Today.Day);
        }

    }

    /// <summary>
    /// Advances saved progress after a normal win. For example, with Level 20 and CurrentLevel 20,
    /// isFromBottom is true, CurrentLevel becomes 21, which is above Level, so Level is raised to
    /// 21 and the chapter may advance. Replaying level 5 with Level 20 only moves CurrentLevel to
    /// 6, and WinType stays "Level".
    /// </summary>
    private void ProcessNormalGameComplete()
    {
        if (UserData.Instance.GetService().AllLevelPassed)
        {
            PassCurrentGame();
        }
        else
        {
            Debug.Log("current level " + UserData.Instance.GetService().CurrentLevel);
            Umeng.GA.FinishLevel(UserData.Instance.GetService().CurrentLevel.ToString());
            // True only when the level just won was the highest level reached, not a replay.
            bool isFromBottom = false;
            //处理上一关逻辑
            if (UserData.Instance.GetService().Level == UserData.Instance.GetService().CurrentLevel)
            {
                isFromBottom = true;
            }


            UserData.Instance.GetService().CurrentLevel = UserData.Instance.GetService().CurrentLevel + 1;
            Debug.Log("next level " + UserData.Instance.GetService().CurrentLevel);

            Debug.Log("chapter " + UserData.Instance.GetService().Chapter);
            // Both counts are read before the chapter advance below, so the later chapter-win test
            // uses the chapter held when the level was won.
            int completeChapterLevel = LevelManager.Instance.GetChapterLevel(UserData.Instance.GetService().Chapter);
            Debug.Log("completeChapterLevel " + completeChapterLevel);
            int completeChapterLevelTotal = GameConfig.GetLevelsNum(UserData.Instance.GetService().Chapter - 1);
            Debug.Log("completeChapterLevelTotal " + completeChapterLevelTotal);

            //处理最高一关
            if (UserData.Instance.GetService().CurrentLevel > UserData.Instance.GetService().Level)
            {

                Debug.Log("set player level " + UserData.Instance.GetService().Level);
                // Reports the Level value held before it is raised on the next line.
                Umeng.GA.SetUserLevel(UserData.Instance.GetService().Level);
                UserData.Instance.GetService().Level = UserData.Instance.GetService().CurrentLevel;

                if (FacebookUtilities.Instance != null && FacebookUtilities.Instance.CheckFacebookLogin())
                {
                    FacebookUtilities.Instance.SubmitCurrentLevel();
                }

                if (FriendListDlg.Instance != null)
                {
                    FriendListDlg.Instance.UpdateMyLevel();
                }

                Debug.Log("Save progress to server...");


                // The chapter only moves forward and never past GameConfig.TotalChapter.
                int newChapter = LevelManager.Instance.GetChapter(UserData.Instance.GetService().Level);
                if (newChapter > UserData.Instance.GetService().Chapter && newChapter <= GameConfig.TotalChapter)
                {
                    Debug.Log("new chapter " + newChapter);
                    UserData.Instance.GetService().Chapter = newChapter;
                    UserData.Instance.GetService().CurrentChapter = newChapter;
                }

            }

            // A chapter win needs both matching chapter counts and a first-time clear. Every other
            // case counts as a plain level win.
            if (completeChapterLevel == completeChapterLevelTotal && isFromBottom)
            {
                GlobalVariables.WinType = "Chapter";
            }
            else
            {
                GlobalVariables.WinType = "Level";
            }
        }
    }

    /// <summary>
    /// Activates the fireworks root at once and spawns a single firework after a random 0.3 to 0.9
    /// second delay. If StopFireworks deactivates the root during that delay, nothing is spawned.
    /// </summary>
    public void DisplayFireworks()
    {
        float delay = UnityEngine.Random.Range(0.3f, 0.9f);
        TopCanvasManager.Instance.fireworksRoot.SetActive(true);
        Timer.Schedule(this, delay, () =>
        {
            if(TopCanvasManager.Instance.fireworksRoot.activeSelf)
            {
                AudioManager.Instance.PlayAudioEffect("firework_explode_effect");

                GameObject firework = Instantiate(fireworks);
                firework.transform.SetParent(TopCanvasManager.Instance.fireworksRoot.transform, false);
                // The firework lands near the chapter theme text, shifted up to 3 units on x and
                // by a random amount between the bounds 0.6 and -1.6 on y.
                var xPoint = GameSceneUIManager.Instance.chapterThemeText.transform.position.x + UnityEngine.Random.Range(-3.0f, 3.0f);
                var yPoint = GameSceneUIManager.Instance.chapterThemeText.transform.position.y + UnityEngine.Random.Range(0.6f, -1.6f);
                var zPoint = GameSceneUIManager.Instance.chapterThemeText.transform.position.z;
                firework.transform.position = new Vector3(xPoint, yPoint, zPoint);
                // Tracked so that StopFireworks can destroy it.
                fireworksList.Add(firework);

            }
        });
    }
    

    /// <summary>
    /// Past the last level, all progress is clamped to the final level and chapter and
    /// MoreComingDlg opens. Otherwise an interstitial is held back when a rate prompt, a super sale
    /// or a chapter win is due, and the next level loads behind a fade.
    /// </summary>
    public void NextLevel()
    {
        Debug.Log("load next level " + UserData.Instance.GetService().Level);

        if (UserData.Instance.GetService().CurrentLevel > GameConfig.TotalLevel)
        {
            UserData.Instance.GetService().CurrentLevel = GameConfig.TotalLevel;
            UserData.Instance.GetService().Level = GameConfig.TotalLevel;
            UserData.Instance.GetService().Chapter = GameConfig.TotalChapter;
            UserData.Instance.GetService().CurrentChapter = GameConfig.TotalChapter;
            UserData.Instance.GetService().AllLevelPassed = true;

            DialogManager.Instance.ShowDialog("MoreComingDlg");
        }
        else
        {
            
            Instance.tapToContinyeEnabled = false;
            bool canShowAdsOnThisPage = true;
            if(!GlobalVariables.RateDisplayd && IsShowRate(UserData.Instance.GetService().CurrentLevel))
            {
                canShowAdsOnThisPage = false;
            }

            // Super sale checks start only once Level is past the configured super sale start
            // level.
            if (UserData.Instance.GetService().Level > GameConfig.StartLevels[GameConfig.SuperSaleStartLevel])
            {
                SuperSaleManager.UpdateSuperSale();
                if (SuperSaleManager.IsShowSuperSale() && !GlobalVariables.SuperSaleDisplayed)
                {
                    canShowAdsOnThisPage = false;
                }
            }
            
            // do not show ad when display chapter win dialog 
            if (GlobalVariables.WinType == "Chapter")
                canShowAdsOnThisPage = false;

            if (canShowAdsOnThisPage)
            {
                ElbeLorAdManager.Instance.ShowInterstitial("GameWin");
            }

            // Needs a scene object tagged "Transition", because its component is used here and
            // again inside the delayed callback.
            GameObject transition = GameObject.FindGameObjectWithTag("Transition");
            transition.GetComponent<Transition>().PlayFadeOutAnim();
         
           
            
            // The 0.6 second wait lets the fade-out play before dialogs close and the level swaps.
            // Fade-in starts only after the level and any rate prompt are set up.
            Timer.Schedule(this, 0.6f, () =>
            { 
                //launch the relevant view
                DialogManager.Instance.CloseAllDialogs();
                LoadNormalLevel(UserData.Instance.GetService().CurrentLevel);
                ShowRateDlg();
                transition.GetComponent<Transition>().PlayFadeInAnim();
            });

            if(ElbeLorAdManager.Instance.bannerActive)
            {
                GameSceneUIManager.Instance.AdjustUIForBannerAd();
            }

            // Touch comes back 1.2 seconds after NextLevel, later than the 0.6 second level swap.
            Timer.Schedule(this, 1.2f, () =>
            {
                Instance.touchEnabled = true;
            });
        }
        
        // Runs on both branches, so fireworks are cleared whether or not a new level loads.
        StopFireworks();

    }

    public void EnableTouch()
    {
        Timer.Schedule(this, 1.2f, () =>
        {
            Instance.touchEnabled = true;
        });
    }

    /// <summary>
    /// CancelInvoke stops any pending Invoke of DisplayFireworks on this component. Deactivating
    /// the root also blocks spawns still waiting in Timer callbacks.
    /// </summary>
    public void StopFireworks()
    {
        CancelInvoke("DisplayFireworks");
        TopCanvasManager.Instance.fireworksRoot.SetActive(false);
        foreach (GameObject firworks in fireworksList)
        {
            Debug.Log("destroy firework");
            Destroy(firworks);
        }
    }

    /// <summary>
    /// Decides whether to prompt for a rating. Below Level 11 the answer is false. At Level and
    /// CurrentLevel 11 it is true unless RateLevel is already 11. After that, a prompt needs the
    /// first level of a chapter, more than three days since the last prompt, and a RateLevel
    /// different from lv.
    /// </summary>
    public bool IsShowRate(int lv)
    {
        Debug.Log("IsShowRate");

        //the player not reach level 11
        if(UserData.Instance.GetService().Level < 11)
        {
            return false;
        }

        //ok so the player has finished level 11 already
        if(UserData.Instance.GetService().Level == 11 && UserData.Instance.GetService().CurrentLevel == 11)
        {
            if(UserData.Instance.GetService().RateLevel != 11)
            {
                return true;
            }
        }
        
        // Elapsed seconds since the last rate prompt. When RateTimeStamp is zero, the elapsed time
        // counts from the start of DateTime ticks and is huge, so the three-day test passes at
        // once.
        long difference = (System.DateTime.Now.Ticks - UserData.Instance.GetService().RateTimeStamp) / Constants.TicksToSeconds;

        //on the first level of a chapter show the rate dialog again after 3 days if the player hasnt rated
        if(GameConfig.CheckIfFirstLevelOfChapter(lv) && difference > Constants.ThreeDaySecs)
        {
            // RateLevel is stored from Level in ShowRateDlg but compared here with lv, which is
            // the current level.
            if(UserData.Instance.GetService().RateLevel != lv)
            {
                return true;
            }
        }
        
        return false;
    }

    //加载关卡数据
    public void LoadNormalLevel(int lv)
    {
        // The analytics start event fires only the first time a new highest level is entered.
        // LastEnterLevel is raised to Level so that re-entering the same level does not repeat it.
        Debug.Log("LoadLevel " + lv);
        if (UserData.Instance.GetService().LastEnterLevel < UserData.Instance.GetService().Level)
        {
            UserData.Instance.GetService().LastEnterLevel = UserData.Instance.GetService().Level;
            Analysis.Instance.StartLevel(UserData.Instance.GetService().LastEnterLevel);
        }
      
        // A level number past the end finishes the game instead of loading data.
        if (lv > GameConfig.TotalLevel)
        {
            Instance.PassCurrentGame();
            return;
        }

		GameSceneUIManager.Instance.SetLevel (lv);
        // The data is read before LoadLevel clears and refills the pan and the word region.
        levelData = LevelManager.Instance.ReadLevelData(lv);
        LoadLevel(levelData);

        //update ui buttons
        GameSceneUIManager.Instance.ShowRewardVideoBtn();
        GameSceneUIManager.Instance.ShowSuperSale();

        Debug.Log("###########user level " + UserData.Instance.GetService().Level);
        Debug.Log("#######user current level " + UserData.Instance.GetService().CurrentLevel);
        Debug.Log("#######first extra word triggered " + UserData.Instance.GetService().FirstExtraWordTriggered);

        GameSceneUIManager.Instance.ToggleSelectBtnClickEvents("Hint", true);
        CollectExtraWord = GameSceneUIManager.Instance.IfShowExtraWordBtn();

        // CurrentChapter is 1-based, so chapter 1 shows ChapterThemes[0]. It must therefore be
        // between 1 and the number of themes.
        GameSceneUIManager.Instance.chapterThemeText.text = GameConfig.ChapterThemes[UserData.Instance.GetService().CurrentChapter - 1];

        ShowTutorial(lv);
        ShowSpinDlg();
        ShowRewardVideoTute();

        Umeng.GA.StartLevel(UserData.Instance.GetService().CurrentLevel.ToString());
    }


    /// <summary>
    /// Runs once per session, guarded by GlobalVariables.RateDisplayd. It stores the prompt time
    /// and RateLevel and saves before the dialog shows. Touch stays off for the 0.68 second delay,
    /// until the dialog opens.
    /// </summary>
    private void ShowRateDlg()
    {
        if(!GlobalVariables.RateDisplayd && IsShowRate(UserData.Instance.GetService().CurrentLevel))
        {
            Instance.touchEnabled = false;
            GlobalVariables.RateDisplayd = true;
            UserData.Instance.GetService().IOS_DisplayVersionUpdateRate = false;
            UserData.Instance.GetService().RateTimeStamp = System.DateTime.Now.Ticks;
            Debug.Log(" save time stamp " + UserData.Instance.GetService().RateTimeStamp);

            UserData.Instance.GetService().RateLevel = UserData.Instance.GetService().Level;
            UserData.Instance.Save();
            Timer.Schedule(this, 0.68f, () =>
            {
                DialogManager.Instance.ShowDialog("HavingFunDlg");
                Instance.touchEnabled = true;
            });
        }
    }

    /// <summary>
    /// Shows the reward video tutorial at most once. It requires the reward video start level,
    /// skips the super sale start level, and needs a loaded reward video. The finished flag is set
    /// as soon as the prefab is created.
    /// </summary>
    private void ShowRewardVideoTute()
    { 
        if (UserData.Instance.GetService().Level >= GameConfig.StartLevels[GameConfig.RewardVideoStartLevel] && 
            UserData.Instance.GetService().Level != GameConfig.StartLevels[GameConfig.SuperSaleStartLevel] &&
            UserData.Instance.GetService().RewardVideoTutorialFinished == false && ElbeLorAdManager.Instance.IsRewardVideoLoaded())
            {
                GameObject rewardVideoTutorial = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Tutorials/TutorialRewardVideo"));
                UserData.Instance.GetService().RewardVideoTutorialFinished = true;
        }
       
        
    }

    /// <summary>
    /// Fires only on the level one after the spin start level, and only if the spinner tutorial has
    /// not shown and the player has not spun. The flag is set before the dialog opens.
    /// </summary>
    private void ShowSpinDlg()
    {
        //show spin onetime
        if (UserData.Instance.GetService().CurrentLevel == (GameConfig.StartLevels[GameConfig.MinimumLevelOfSpin] + 1) 
            && !UserData.Instance.GetService().SpinnerTutorialDisplayed && !UserData.Instance.GetService().Spinned)
        {
            UserData.Instance.GetService().SpinnerTutorialDisplayed = true;
            DialogManager.Instance.ShowDialog("DailySpinDlg");
        }
    }

    /// <summary>
    /// Levels 1, 3 and 6 show a tutorial when a TutorialManager exists. Every other case resets the
    /// word region directly.
    /// </summary>
    private void ShowTutorial(int lv)
    {
        if(TutorialManager.Instance != null)
        {
            Debug.Log("Add Tutorial");
            TutorialManager.Instance.AddTutorial();
        }

        Debug.Log("Current tutorial progress is: " + UserData.Instance.GetService().TutorialProgress);

        //start from this tutorial progress
        if((lv == 1  || lv == 3 || lv == 6) && TutorialManager.Instance != null )
        {
            TutorialManager.Instance.ShowTutorial();
        }
        else
        {
            WordRegion.Instance.ResetWordRegion();
        }
    }

    // load level
    private void LoadLevel(LevelData levelData)
    {
    	
        // Both areas are cleared before loading, so no letters or words from the previous level
        // remain.
        Pan.Instance.Clear();
        WordRegion.Instance.Clear();
        Pan.Instance.Load(levelData);
        WordRegion.Instance.Load();

        GetAnswersLength(levelData);
    }

    //get all answer words length exclude extra words
    private void GetAnswersLength(LevelData levelData)
	{
        for (int i = 0; i < levelData.Answers.Length; i++)
        {
            int wordLenLevel = levelData.Answers[i].Length;
            if (!WordsLength.Contains(wordLenLevel))
            {
                WordsLength.Add(wordLenLevel);
                LogManager.Debug(LogTags.GENERAL, "Has word length " + wordLenLevel);
            }
        }

    }

    /// <summary>
    /// Loads the same way as a normal level but skips analytics, tutorials, spin and rate prompts.
    /// The theme text is fixed to "Daily Challenge".
    /// </summary>
    private void LoadDailyChallenge(string dailyLevel)
    {
        levelData = LevelManager.Instance.ReadDailyData(dailyLevel);
        LoadLevel(levelData);
        GameSceneUIManager.Instance.ShowRewardVideoBtn();
        GameSceneUIManager.Instance.ShowSuperSale();
        GameSceneUIManager.Instance.ToggleSelectBtnClickEvents("Hint", true);
        CollectExtraWord = GameSceneUIManager.Instance.IfShowExtraWordBtn();
        
        GameSceneUIManager.Instance.chapterThemeText.text = "Daily Challenge";
    }
}
