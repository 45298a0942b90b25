/// <summary>
/// The extra-word prize box: words needed and coins paid for each box level.
/// </summary>
public static class ExtraWordConfig
{
    private static readonly int[] RequiredWords = { 3, 5, 8, 10, 12, 15 };
    private static readonly int[] Rewards = { 10, 15, 20, 25, 30, 40 };

    /// <summary>Levels past the table keep its last entry.</summary>
    public static int GetRequiredWord(int extraWordLevel)
    {
        return RequiredWords[System.Math.Min(extraWordLevel, RequiredWords.Length - 1)];
    }

    public static int GetReward(int extraWordLevel)
    {
        return Rewards[System.Math.Min(extraWordLevel, Rewards.Length - 1)];
    }
}
