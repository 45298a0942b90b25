using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily spin wheel: each entry's index is its place in Rewards and on the wheel (position and
/// angle in degrees); a roll picks an entry by weight.
/// </summary>
public static class DailySpinConfig
{
    public const int SpinRewardCoin = 0;
    public const int SpinRewardHintDiscount = 1;

    public static readonly Dictionary<string, int>[] Rewards =
    {
        Entry(0, SpinRewardCoin, 20, 30),
        Entry(1, SpinRewardHintDiscount, 20, 10),
        Entry(2, SpinRewardCoin, 50, 20),
        Entry(3, SpinRewardHintDiscount, 60, 5),
        Entry(4, SpinRewardCoin, 100, 10),
        Entry(5, SpinRewardCoin, 30, 25),
    };

    public static readonly Vector3[] RoulettePos =
    {
        new Vector3(0, 150, 0), new Vector3(130, 75, 0), new Vector3(130, -75, 0),
        new Vector3(0, -150, 0), new Vector3(-130, -75, 0), new Vector3(-130, 75, 0),
    };

    public static readonly float[] RouletteRads = { 0, 60, 120, 180, 240, 300 };

    private static Dictionary<string, int> Entry(int index, int type, int num, int weight)
    {
        return new Dictionary<string, int> { { "index", index }, { "type", type }, { "num", num }, { "weight", weight } };
    }
}
