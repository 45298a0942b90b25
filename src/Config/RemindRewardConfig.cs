using System.Collections.Generic;

/// <summary>
/// Welcome-back coins by the number of days away; reminders are scheduled for the same days.
/// </summary>
public static class RemindRewardConfig
{
    public static readonly Dictionary<int, int> RewardInfo = new Dictionary<int, int> { { 3, 50 }, { 7, 100 } };
}
