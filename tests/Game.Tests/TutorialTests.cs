using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>A saved player at a level and tutorial step, restarted onto the menu.</summary>
    private static void Restart(int level, int progress)
    {
        string save = Harness.NewSaveFolder();
        Harness.Start(save);
        Harness.Data.Level = level;
        Harness.Data.CurrentLevel = level;
        Harness.Data.TutorialProgress = progress;
        UserData.Instance.Save();
        Harness.Start(save);
    }

    private static void Play(int level, int progress)
    {
        Restart(level, progress);
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(2);
    }

    private static bool Shown(string path)
    {
        return Player.Find(path) != null;
    }

    private static int HintedLetters()
    {
        return Regex.Matches(Player.Show("Board/WordRegion"), "letter \\[").Count;
    }

    [Fact]
    public void FirstLevelTakesWhoThenHow()
    {
        Harness.Start(Harness.NewSaveFolder());
        Assert.True(Shown("Tutorial1/info1"));
        Player.Swipe("HOW");
        Player.Wait(1);
        Assert.Equal(0, Harness.Data.TutorialProgress);
        Assert.Equal(0, HintedLetters());

        Player.Swipe("WHO");
        Player.Wait(1);
        Assert.True(Shown("Tutorial1/info2"));
        Assert.False(Shown("Tutorial1/info1"));
        Assert.Equal(1, Harness.Data.TutorialProgress);

        Player.Swipe("HOW");
        Player.Wait(3);
        Assert.False(Shown("Tutorial1"));
        Assert.Equal(2, Harness.Data.TutorialProgress);
        Assert.True(Shown("GameWinDlg"));
    }

    [Fact]
    public void HintTutorialGivesAFreeHint()
    {
        Play(3, 2);
        Assert.True(Shown("Tutorial2/infoStep1"));
        Player.Call("Tutorial2.BtnGotItClicked");
        Assert.True(Shown("Tutorial2/infoStep2"));
        Assert.Equal(3, Harness.Data.TutorialProgress);

        int coins = Harness.Data.Coin;
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(1);
        Assert.Equal(coins, Harness.Data.Coin);
        Assert.Equal(1, HintedLetters());
        Assert.False(Shown("Tutorial2"));
        Assert.Equal(4, Harness.Data.TutorialProgress);

        Player.Call("GameSceneUIManager.HintBtnClicked");
        Assert.True(Harness.Data.Coin < coins);
    }

    [Fact]
    public void TipTutorialEndsOnGotIt()
    {
        Play(6, 4);
        Assert.True(Shown("Tutorial3"));
        Player.Call("Tutorial3.BtnGotItClicked");
        Assert.False(Shown("Tutorial3"));
        Assert.Equal(5, Harness.Data.TutorialProgress);
    }

    [Fact]
    public void ExtraWordTutorialRecordsTheFirstExtraWordThenThePrizeButtonShowsAndTutorialsEnd()
    {
        Play(6, 5);
        Assert.False(Shown("Tutorial4"));
        Player.Swipe("ITS");
        Player.Wait(1);
        Assert.True(Shown("Tutorial4/infoStep1"));
        Assert.Empty(Harness.Data.FoundExtraWords);

        Player.Call("Tutorial4.BtnStepOneClicked");
        Assert.True(Shown("Tutorial4/infoStep2"));
        Player.Call("Tutorial4.BtnStepTwoClicked");
        Player.Wait(2);
        Assert.False(Shown("Tutorial4"));
        Assert.Contains("ITS", Harness.Data.FoundExtraWords);
        Assert.Equal(6, Harness.Data.TutorialProgress);
        Assert.True(Shown("GameSceneUI/prizeBtn"));

        foreach (string word in new[] { "PIT", "TIP", "SPIT" })
        {
            Player.Swipe(word);
            Player.Wait(1);
        }
        Player.Wait(3);
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(2);
        Assert.Equal(7, Harness.Data.TutorialProgress);
        Assert.False(Shown("TutorialManager"));
        Assert.True(Shown("GameSceneUI/prizeBtn"));
    }

    [Fact]
    public void RewardVideoTutorialShowsOnceAndOpensTheVideoDialog()
    {
        Play(8, 7);
        Assert.True(Shown("TutorialRewardVideo"));
        Player.Call("TutorialRewardVideo.BtnGotItClicked");
        Player.Call("TutorialRewardVideo.BtnShowRewardVideoClicked");
        Assert.False(Shown("TutorialRewardVideo"));
        Assert.True(Shown("RewardVideoDlg"));

        Player.Quit();
        Harness.Start(Environment.GetEnvironmentVariable("GAME_SAVE_DIR"));
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(2);
        Assert.Equal("GameScene", Harness.Scene);
        Assert.False(Shown("TutorialRewardVideo"));
    }

    [Fact]
    public void DailyTutorialWaitsForTheButterflyWord()
    {
        // The daily level is read by today's date: make sure one is there for today.
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Challenges");
        string today = Path.Combine(dir, DateTime.Today.ToString("yyyyMMdd") + ".json");
        if (!File.Exists(today)) File.Copy(Path.Combine(dir, "20261213.json"), today);

        Restart(12, 7);
        Player.Call("MainSceneUIManager.BtnDailyChallengeClicked");
        Player.Wait(2);
        Assert.True(Shown("TutorialDailyGame/panMask"));
        string butterfly = WordRegion.Instance.currButterflyWord;
        string other = GameLogic.Instance.LevelData.Answers.First(w => w != butterfly);

        Player.Swipe(other);
        Player.Wait(1);
        Assert.True(Shown("TutorialDailyGame/panMask"));
        Assert.DoesNotContain(other, Harness.Data.DailyFilledWords);
        Assert.False(Harness.Data.IfDailyTutorialCompleted);

        Player.Swipe(butterfly);
        Player.Wait(1);
        Assert.False(Shown("TutorialDailyGame/panMask"));
        Assert.True(Harness.Data.IfDailyTutorialCompleted);
        Player.Call("TutorialDailyGame.FinishTutorial");
        Assert.False(Shown("TutorialDailyGame"));
        Player.Swipe(other);
        Player.Wait(1);
        Assert.Contains(other, Harness.Data.DailyFilledWords);
    }

    [Fact]
    public void ProgressRules()
    {
        // A restart in the middle of the hint tutorial resumes at its second step.
        Play(3, 3);
        Assert.True(Shown("Tutorial2/infoStep2"));
        Assert.False(Shown("Tutorial2/infoStep1"));

        // A tutorial shows only on its own level.
        Play(6, 2);
        Assert.False(Shown("Tutorial2"));
        Assert.False(Shown("Tutorial3"));

        // The TIP tutorial does not hold the board: finishing its level past it counts it as done,
        // and the game screen is given back.
        Play(6, 4);
        foreach (string word in new[] { "PIT", "TIP", "SPIT" })
        {
            Player.Swipe(word);
            Player.Wait(1);
        }
        Player.Wait(3);
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(2);
        Assert.False(Shown("Tutorial3"));
        Assert.Equal(5, Harness.Data.TutorialProgress);
        Player.Key(KeyCode.Escape);
        Assert.True(Shown("GameSettingDlg"));

        // Once every step is done no manager is made at start.
        Restart(7, 7);
        Assert.Null(TutorialManager.Instance);
    }
}
