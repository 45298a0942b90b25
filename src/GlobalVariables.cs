/*
 * Static flags, counters and strings shared across scenes for one app session; they reset only
 * when the process restarts. InitGame sets several of them at startup, such as RewardRecallDay,
 * DialogOpenList, updateText and the update flags. fromScene carries the name of the scene just
 * left, which MainSceneManager reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class GlobalVariables
{
    public static bool FirstTimeShownSpin = true;

    public static string switchSceneName;
    /// <summary>
    /// Set to "LogoScene" by InitGame just before its scene load activates; MainSceneManager uses
    /// it to detect arrival from startup.
    /// </summary>
    public static string fromScene;

    public static bool GameMasterCreated;
   
    public static bool ResumeFromDesktop = true;

    public static bool FirstEnter;

    public static bool RateDisplayd;

    public static bool SuperSaleDisplayed;

    public static bool ShowUpdate;

    /// <summary>
    /// Set from the second field of the version response: true only when that field is 1, false for
    /// any other number.
    /// </summary>
    public static bool ForceUpdate;

    public static bool ShopRewardVideoDisplayed;

    public static bool ShowingTutorial;

    public static int CurrWrongCombo;

    public static int CurrentLevelExtraWordFoundNum;

    public static int RewardRecallDay;

    public static bool RewardRecallReceived;

    public static bool IsSharing;

    public static bool RewardSpinUsed;

    public static string WinType = "Level";

    public static int RewardVideoType;

    /// <summary>
    /// Stays null until InitGame.Start creates an empty queue.
    /// </summary>
    public static Queue<String> DialogOpenList;

    public static string updateText;

    public static bool Purchasing;

    public static bool SwitchOutRate;

    public static bool FixingDailyProblem;

    public static bool FlyCoinWhenFinishLevel;
}
