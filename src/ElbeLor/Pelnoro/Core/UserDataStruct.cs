/*
 * Holds one player's saved game state as a single serializable object of public fields: level and
 * chapter progress, coins, hints, daily puzzles, sales, settings and achievement counters. The
 * parameterless constructor is its only logic. It seeds starting values, creates most of the
 * collections, and reads the starting coin amount and the achievement keys from GameConfig and
 * Constants.
 */
namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// 사용자 게임 데이터를 저장하는 구조체
    /// 레벨 진행, 코인, 힌트, 보상, 할인 등 게임 상태 저장
    /// </summary>
    [System.Serializable]
    public class UserDataStruct
    {
        public int Level;
        public int CurrentLevel;
        public int LastEnterLevel;
        public int Chapter;
        public int CurrentChapter;
        public int Coin;
        /// <summary>
        /// The constructor creates FilledWords empty, but it never assigns FoundExtraWords, both
        /// bool maps or HintCount, so these stay null on a new instance and code using them must
        /// create them or check for null first.
        /// </summary>
        public System.Collections.Generic.List<string> FilledWords;
        public System.Collections.Generic.List<string> FoundExtraWords;
        public bool[] HintWordMap;
        public bool[] FillWordMap;
        public bool HasSavedProgress;
        public int ProgressLevel;
        public System.Collections.Generic.Dictionary<string, int> HintCount;
        public int ExtraWordLevel;
        public int ExtraWordRewardedLevel;
        public bool FirstTimeLogin;
        public string FacebookID;
        public bool RecoveredData;
        public System.Collections.Generic.List<string> SentFriends;
        public long LastLoginTime;
        public long LastQuitTime;
        public long LastLoginMonth;
        public long LastLoginYear;
        public int LevelExtraWordFound;
        public int TotalExtraWordFound;
        public int CurrentHit;
        public bool FirstExtraWordTriggered;
        public bool RemoveAdPurchased;
        public bool GoogleAuthentication;
        public bool SoundEnabled;
        public bool MusicEnabled;
        public bool RewardVideoTutorialFinished;
        public long RateTimeStamp;
        public int RateLevel;
        public bool AllLevelPassed;
        public bool NotificationEnabled;
        public bool Spinned;
        public bool RewardSpinUsed;
        public long HintDiscountInitTime;
        public int HintDiscountTime;
        public int HintDiscountAmount;
        public int HintDiscountDuration;
        public int RewardVideoWatchCount;
        public bool FreshManSalePurchased;
        public int SuperSaleType;
        public long SaleStartTimeStamp;
        public long SaleCDStartTimeStamp;
        public bool UpdateDlgDisplayed;
        public int FoundNewVersion;
        public bool SpinnerTutorialDisplayed;
        public int HintUsedCount;
        public int MoneySpend;
        public int TutorialProgress;
        public bool RecallRewardReceived;
        public bool IfDailyTutorialCompleted;
        public bool IfPlayedDailyToday;
        public bool IfFirstDailyGameCompleted;
        public bool IfDailyUITutorialCompleted;
        public bool IfDailyCompleted;
        public string CurrentButterflyWord;
        public int CurrentButterflyWordIndex;
        public int ButterflyNum;
        public int BeanNum;
        public System.Collections.Generic.List<int> MonthlyProgress;
        /// <summary>
        /// The daily set works the same way: the constructor leaves DailyFilledWords,
        /// DailyFoundExtraWords, DailyHintWordMap, DailyFillWordMap and DailyHintCount null, while
        /// it does create DailyBonusClaimed and MonthlyProgress.
        /// </summary>
        public System.Collections.Generic.List<string> DailyFilledWords;
        public System.Collections.Generic.List<string> DailyFoundExtraWords;
        public bool[] DailyHintWordMap;
        public bool[] DailyFillWordMap;
        public bool[] DailyBonusClaimed;
        public bool DailyHasSavedProgress;
        public System.Collections.Generic.Dictionary<string, int> DailyHintCount;
        public int StartVersion;
        public int PreviousVersion;
        public bool IOS_DisplayVersionUpdateRate;
        public bool IOS_CurrentVersionRated;
        public bool IfFixedNewYearProblem;
        public System.Collections.Generic.List<string> FinishedAchievements;
        public System.Collections.Generic.Dictionary<string, int> AchievementData;
        public bool AchievementTutorial;
        public bool GetUpdatedUsersAchievement;
        /// <summary>
        /// These counters are plain fields that start at zero. Nothing in this class keeps them in
        /// step with the AchievementData entries that have similar names.
        /// </summary>
        public int WordsFound;
        public int HintUsed;
        public int CoinWordsFound;
        public int ExtraWordsFound;
        public int ConsecutiveLogin;
        public int GiftsSent;
        public int FriendsInvited;

        /// <summary>
        /// 게임 데이터를 초기 상태로 설정
        /// </summary>
        public UserDataStruct()
        {
            // Level and chapter counting begins at 1, while LastEnterLevel and ProgressLevel start
            // at 0, below any level a new player holds.
            Level = 1;
            CurrentLevel = 1;
            LastEnterLevel = 0;
            Chapter = 1;
            CurrentChapter = 1;
            // The starting coin balance is not a constant here: it is looked up in the
            // GameConfig.Prices table using GameConfig.StartCoin as the index or key. Changing
            // either one in GameConfig changes what a new player receives.
            Coin = GameConfig.Prices[GameConfig.StartCoin];
            HasSavedProgress = false;
            ProgressLevel = 0;
            ExtraWordLevel = 0;
            LevelExtraWordFound = 0;
            TotalExtraWordFound = 0;
            // ExtraWordRewardedLevel starts at -1, one below the starting ExtraWordLevel of 0, so
            // a new player does not begin with the two equal.
            ExtraWordRewardedLevel = -1;
            FirstExtraWordTriggered = false;
            RemoveAdPurchased = false;
            GoogleAuthentication = true;
            FirstTimeLogin = false;
            FacebookID = string.Empty;
            RecoveredData = false;
            SentFriends = new System.Collections.Generic.List<string>();
            LastLoginTime = 0;
            // Month and year come from DateTime.Today, the local date at the moment of
            // construction, not at first login. An object built in December stores month 12, since
            // Month runs from 1 to 12.
            LastLoginMonth = System.DateTime.Today.Month;
            LastLoginYear = System.DateTime.Today.Year;
            SoundEnabled = true;
            MusicEnabled = true;
            RewardVideoTutorialFinished = false;
            // RateTimeStamp and RateLevel start at -1, unlike LastLoginTime, which starts at 0.
            RateTimeStamp = -1;
            RateLevel = -1;
            AllLevelPassed = false;
            NotificationEnabled = true;
            RewardVideoWatchCount = 0;
            FreshManSalePurchased = false;
            SuperSaleType = 0;
            UpdateDlgDisplayed = false;
            FoundNewVersion = 0;
            SpinnerTutorialDisplayed = false;
            HintUsedCount = 0;
            MoneySpend = 0;
            TutorialProgress = 0;
            IOS_DisplayVersionUpdateRate = false;
            IOS_CurrentVersionRated = false;
            FilledWords = new System.Collections.Generic.List<string>();
            IfPlayedDailyToday = false;
            IfDailyCompleted = false;
            IfDailyTutorialCompleted = false;
            IfFirstDailyGameCompleted = false;
            IfDailyUITutorialCompleted = false;
            CurrentButterflyWord = string.Empty;
            CurrentButterflyWordIndex = 0;
            ButterflyNum = 0;
            DailyHasSavedProgress = false;
            // This allocation fixes four bonus slots, all unclaimed. Indexing past 3 throws
            // IndexOutOfRangeException unless the array is replaced.
            DailyBonusClaimed = new bool[4] { false, false, false, false };
            MonthlyProgress = new System.Collections.Generic.List<int>();
            IfFixedNewYearProblem = false;
            FinishedAchievements = new System.Collections.Generic.List<string>();
            AchievementTutorial = false;
            GetUpdatedUsersAchievement = false;
            WordsFound = 0;
            HintUsed = 0;
            CoinWordsFound = 0;
            ExtraWordsFound = 0;
            ConsecutiveLogin = 0;
            GiftsSent = 0;
            FriendsInvited = 0;
            PreviousVersion = 0;
            StartVersion = 0;
            // Seven achievement types each start at a count of 0, keyed by the ToString form of a
            // Constants value. The collection initializer calls Add, so if two of these values
            // gave the same string, the constructor would throw ArgumentException.
            AchievementData = new System.Collections.Generic.Dictionary<string, int>
            {
                {Constants.TypeHintUsed.ToString(), 0},
                {Constants.TypeWordFound.ToString(), 0},
                {Constants.TypeExtraWordFound.ToString(), 0},
                {Constants.TypeCoinWordFound.ToString(), 0},
                {Constants.TypeConsecutiveLogin.ToString(), 0},
                {Constants.TypeGiftSent.ToString(), 0},
                {Constants.TypeFriendInvited.ToString(), 0},
            };
        }
    }
}
