/*
 * Drives each tutorial with Player input and checks TutorialProgress in Harness.Data after every
 * step, so the expected numbers fix the order of the steps. Restart seeds a save with a level and
 * a progress value, then starts at the menu. Play then presses Play and waits before any asserts
 * run. Tutorials covered sit on levels 1, 3, 6 and 8, and each test seeds progress just before the
 * step it checks.
 */
using System.Text.RegularExpressions;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>A saved player at a level and tutorial step, restarted onto the menu.</summary>
    private static string Restart(int level, int progress)
    {
        // Both level fields get the same value, and the progress value is the tutorial step the
        // save resumes from.
        return Harness.StartAtMenu(d => { d.Level = d.CurrentLevel = level; d.TutorialProgress = progress; });
    }

    private static string Play(int level, int progress)
    {
        string save = Restart(level, progress);
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        // The wait lets callers check the game scene rather than the menu it was started from.
        Player.Wait(2);
        return save;
    }

    private static bool Shown(string path)
    {
        // Absence is how the asserts tell that a tutorial or one of its steps was closed.
        return Player.Find(path) != null;
    }

    private static int HintedLetters()
    {
        // Counts "letter [" in the word region's dump; the hint test expects one match after one
        // free hint.
        return Regex.Matches(Player.Show("Board/WordRegion"), "letter \\[").Count;
    }

    /// <summary>Finds the rest of the level and goes on from its win dialog.</summary>
    private static void FinishLevel()
    {
        Harness.Solve();
        Player.Call("GameWinDlg.BtnNextClicked");
        // Waits so callers check the next level's tutorial objects and progress.
        Player.Wait(2);
    }

    [Fact]
    public void FirstLevelTakesWhoThenHow()
    {
        Harness.Start(Harness.NewSaveFolder());
        Assert.True(Shown("Tutorial1/info1"));
        // HOW before WHO must be ignored: progress stays 0 and the board shows no letters.
        Player.Swipe("HOW");
        Player.Wait(1);
        Assert.Equal(0, Harness.Data.TutorialProgress);
        Assert.Equal(0, HintedLetters());

        Player.Swipe("WHO");
        Player.Wait(1);
        Assert.True(Shown("Tutorial1/info2"));
        Assert.False(Shown("Tutorial1/info1"));
        Assert.Equal(1, Harness.Data.TutorialProgress);

        // With both words found the tutorial closes, progress reaches 2 and the level is won.
        Player.Swipe("HOW");
        Player.Wait(3);
        Assert.False(Shown("Tutorial1"));
        Assert.Equal(2, Harness.Data.TutorialProgress);
        Assert.True(Shown("GameWinDlg"));
    }

    [Fact]
    public void HintTutorialGivesAFreeHintOnLevelThreeOnly()
    {
        // Before its level a hint costs the price and leaves the tutorial to come.
        Play(2, 2);
        int before = Harness.Data.Coin;
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(1);
        // Prices is indexed by HintPrice; off level 3 the hint is charged and progress stays 2.
        Assert.Equal(before - GameConfig.Prices[GameConfig.HintPrice], Harness.Data.Coin);
        Assert.Equal(2, Harness.Data.TutorialProgress);

        // Finishing level 2 leads to level 3, where the hint tutorial's first step appears.
        FinishLevel();
        Assert.True(Shown("Tutorial2/infoStep1"));
        Player.Call("Tutorial2.BtnGotItClicked");
        Assert.True(Shown("Tutorial2/infoStep2"));
        Assert.Equal(3, Harness.Data.TutorialProgress);

        int coins = Harness.Data.Coin;
        // This hint is free: coins stay the same, one letter shows and progress goes from 3 to 4.
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(1);
        Assert.Equal(coins, Harness.Data.Coin);
        Assert.Equal(1, HintedLetters());
        Assert.False(Shown("Tutorial2"));
        Assert.Equal(4, Harness.Data.TutorialProgress);

        // With the tutorial done, hints are charged again.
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
        // ITS counts as an extra word, yet FoundExtraWords stays empty until the second step is
        // clicked.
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

        // Finishing level 6 takes progress from 6 to 7 and removes TutorialManager, while the
        // prize button stays.
        FinishLevel();
        Assert.Equal(7, Harness.Data.TutorialProgress);
        Assert.False(Shown("TutorialManager"));
        Assert.True(Shown("GameSceneUI/prizeBtn"));
    }

    [Fact]
    public void RewardVideoTutorialShowsOnceAndOpensTheVideoDialog()
    {
        string save = Play(8, 7);
        Assert.True(Shown("TutorialRewardVideo"));
        Player.Call("TutorialRewardVideo.BtnGotItClicked");
        Player.Call("TutorialRewardVideo.BtnShowRewardVideoClicked");
        Assert.False(Shown("TutorialRewardVideo"));
        Assert.True(Shown("RewardVideoDlg"));

        // Quitting and restarting on the same save must not show the reward-video tutorial again.
        Player.Quit();
        Harness.Start(save);
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(2);
        Assert.Equal("GameScene", Harness.Scene);
        Assert.False(Shown("TutorialRewardVideo"));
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
        FinishLevel();
        Assert.False(Shown("Tutorial3"));
        Assert.Equal(5, Harness.Data.TutorialProgress);
        // Escape must reach the game screen and open GameSettingDlg.
        Player.Key(KeyCode.Escape);
        Assert.True(Shown("GameSettingDlg"));

        // Once every step is done no manager is made at start.
        Restart(7, 7);
        Assert.Null(TutorialManager.Instance);
    }
}
