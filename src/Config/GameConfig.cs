/// <summary>
/// Level layout, prices and the levels at which features open.
/// </summary>
public static class GameConfig
{
    public const int TotalChapter = 6;
    public const int TotalLevel = 60;

    private static readonly int[] LevelsNum = { 10, 10, 10, 10, 10, 10 };

    public static readonly string[] ChapterThemes = { "Morning Coffee", "Garden Walk", "Seaside", "Mountain Trail", "City Lights", "Starry Night" };

    /// <summary>
    /// Coins for clearing a chapter, indexed by Chapter - 2 once Chapter has moved on; Chapter stays
    /// at the last chapter when that is cleared, so it pays the last entry again.
    /// </summary>
    public static readonly int[] ChapterRewards = { 50, 60, 70, 80, 90 };

    // Indexes into Prices.
    public const int StartCoin = 0;
    public const int HintPrice = 1;
    public const int DailyReward = 2;
    public const int FacebookLoginReward = 3;
    public const int LetterCoin = 4;
    public const int RewardVideoCoinNum = 5;
    public const int RewardUpdateCoinNum = 6;
    public const int SendGiftReward = 7;

    public static readonly int[] Prices = { 200, 25, 25, 100, 5, 20, 50, 10 };

    // Indexes into StartLevels.
    public const int SuperSaleStartLevel = 0;
    public const int RewardVideoStartLevel = 1;
    public const int MinimumLevelOfSpin = 2;
    public const int MinimumLevelOfDaily = 3;
    public const int ExtraWordShowLevel = 4;

    public static readonly int[] StartLevels = { 15, 8, 9, 12, 6 };

    /// <summary>The number of levels in a chapter, by 0-based chapter index.</summary>
    public static int GetLevelsNum(int chapterIndex)
    {
        return LevelsNum[chapterIndex];
    }

    public static bool CheckIfFirstLevelOfChapter(int level)
    {
        int first = 1;
        for (int i = 0; i < TotalChapter && first <= level; i++)
        {
            if (first == level)
            {
                return true;
            }
            first += GetLevelsNum(i);
        }
        return false;
    }
}
