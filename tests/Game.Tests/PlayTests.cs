/*
 * Plays levels through swipes, drags and button calls, then checks the board, the coins and the
 * saved data after each step. StartAt builds a save on the given level with Harness.StartAtMenu
 * and presses Play. Board renders the visible cells as one string, so boards are compared as text
 * such as ".....DEW". Waits after swipes let animations and flights finish before reading values
 * that change only at their end. Several tests edit Harness.Data on the running game, then quit
 * and restart to see what the program keeps.
 */
using System;
using System.IO;
using System.Linq;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// A player past the tutorials and the offers they bring, who opens the menu and presses Play
    /// on the given level.
    /// </summary>
    private static string StartAt(int level, Action<UserDataStruct> arrange = null)
    {
        // Besides the level and chapter, the spinner tutorial is marked as shown. The caller's
        // arrange runs last and can override any field, as the coin tests do with Coin.
        string save = Harness.StartAtMenu(d =>
        {
            d.TutorialProgress = 7;
            d.Level = d.CurrentLevel = level;
            d.Chapter = d.CurrentChapter = LevelManager.Instance.GetChapter(level);
            d.RewardVideoTutorialFinished = d.SpinnerTutorialDisplayed = true;
            arrange?.Invoke(d);
        });
        Play();
        return save;
    }

    private static void Play()
    {
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        // Two seconds let the game scene load before the board is read.
        Player.Wait(2);
    }

    /// <summary>The cells row by row: '.' hidden, upper case found, lower case hinted.</summary>
    private static string Board()
    {
        // Cells are taken in component order, which the board strings read row by row. A cell
        // whose letter object is inactive gives '.', and a hinted one is lower case.
        return string.Concat(Player.Components().OfType<Cell>().Where(c => c.gameObject.activeInHierarchy)
            .Select(c => !c.letter.activeSelf ? '.' : c.hinted ? char.ToLower(c.content) : c.content));
    }

    private static string Text(string path)
    {
        return Player.Find(path).GetComponent<Text>().text;
    }

    /// <summary>Presses on the first named letter, moves over the others, releases.</summary>
    private static void Drag(params string[] letters)
    {
        foreach (string l in letters)
        {
            // Each wheel letter is an object under Pan/CenterPoint named by its letter. The
            // pointer is held down at its screen point, and one frame is run so the move registers
            // before the next letter.
            Input.SetPointer(Camera.main.WorldToScreenPoint(Player.Find("Pan/CenterPoint/" + l).transform.position), true);
            Engine.Frame();
        }
        // Releasing at the last pointer position ends the drag, and one more frame submits the
        // word.
        Input.SetPointer(Input.mousePosition, false);
        Engine.Frame();
    }

    // Level 7: wheel WEDO, answers DEW, WOE, OWED; extra words include ODE; cells O WOE E DEW.

    [Fact]
    public void SwipesAreSortedIntoAnswersExtraWordsFoundWordsAndWrongWords()
    {
        // On level 7, DEW fills the last three cells. After WOE, two hits in a row bring the cheer
        // and CurrentHit is 2.
        StartAt(7);
        Player.Swipe("DEW");
        Assert.Equal(".....DEW", Board());
        Player.Wait(1);
        Player.Swipe("WOE");
        Assert.Equal(".WOE.DEW", Board());
        Assert.NotNull(Player.Find("TopCanvas/Cheer"));
        Assert.Equal(2, Harness.Data.CurrentHit);

        // EDO is neither an answer nor an extra word, so the board stays as it was and the hit
        // count drops to 0.
        Player.Swipe("EDO");
        Assert.Equal(".WOE.DEW", Board());
        Assert.Equal(0, Harness.Data.CurrentHit);
        Player.Swipe("DEW");
        Assert.Contains("\"You've found this word already!\"", Player.Show("TopCanvas"));
        Player.Wait(3);
        // Two single-letter swipes bring no prompt; the third shows "Swipe the letters!".
        Player.Swipe("D");
        Player.Swipe("D");
        Assert.DoesNotContain("Swipe the letters!", Player.Show("TopCanvas"));
        Player.Swipe("D");
        Assert.Contains("\"Swipe the letters!\"", Player.Show("TopCanvas"));

        // Outside tutorial 4 (no tutorial manager any more) the extra word flies to the prize box.
        Player.Swipe("ODE");
        // The extra word counts only when its flight ends, so the count is 0 at once and 1 after
        // two seconds. A repeat of the word is rejected and not counted.
        Assert.Equal(0, Harness.Data.LevelExtraWordFound);
        Player.Wait(2);
        Assert.Equal(1, Harness.Data.LevelExtraWordFound);
        Assert.Equal(new[] { "ODE" }, Harness.Data.FoundExtraWords);
        Player.Swipe("ODE");
        Assert.Contains("\"You've found this extra word already!\"", Player.Show("TopCanvas"));
        Player.Wait(2);
        Assert.Equal(1, Harness.Data.LevelExtraWordFound);

        // Moving back onto the letter before takes the last one off the word.
        Drag("D", "E", "D", "W");
        // The drag goes D, E, D, W: moving back to D drops E, then W is added, so the preview
        // reads DW.
        Assert.Equal("DW", Text("TextPreview/text"));
    }

    [Fact]
    public void AHintCostsItsDiscountedPriceAndOpensTheShopWhenCoinsAreShort()
    {
        // With 40 coins a hint costs the full 25, leaving 15, and it hints one cell.
        StartAt(7, d => d.Coin = 40);
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Assert.Equal(15, Harness.Data.Coin);
        Assert.Equal("15", Text("GameSceneUI/coinLabel"));
        Assert.Equal(1, Board().Count(char.IsLower));

        // A 40% discount for 3600 seconds makes the hint 25 × 0.6 = 15, which takes the last 15
        // coins. The one-second wait lets the game screen pick up the discount.
        Harness.Data.HintDiscountAmount = 40;
        Harness.Data.HintDiscountInitTime = DateTime.Now.Ticks;
        Harness.Data.HintDiscountDuration = 3600;
        Player.Wait(1);
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Assert.Equal(0, Harness.Data.Coin);
        Assert.Equal(2, Board().Count(char.IsLower));

        // With 0 coins the hint is refused: nothing is charged, no new cell is hinted, and the
        // shop opens. HintUsed stays at the two paid hints.
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Assert.Equal(0, Harness.Data.Coin);
        Assert.Equal(2, Board().Count(char.IsLower));
        Assert.NotNull(Player.Find("ShopDlg"));
        Assert.Equal(2, Harness.Data.HintUsed);
    }

    [Fact]
    public void HintsPassAWordItsCrossingsUncoveredAndTheLastOneClearsTheLevel()
    {
        // Level 58: TAR, AIR and RUG uncover RAG without finding it; GRIT is left with G, I and T hidden.
        StartAt(58, d => d.Coin = 100);
        // 100 coins cover three hints at 25 each. After these six words, the three hints are
        // enough to clear the level.
        foreach (string word in new[] { "TAR", "AIR", "RUG", "GUITAR", "TAG", "GAIT" })
        {
            Player.Swipe(word);
            Player.Wait(1);
        }
        for (int i = 0; i < 3; i++)
        {
            Player.Call("GameSceneUIManager.HintBtnClicked");
        }
        Player.Wait(3);
        Assert.Equal("Level Clear", Text("GameWinDlg/TitleText"));
    }

    [Fact]
    public void ShuffleDealsTheLettersToOtherSlots()
    {
        StartAt(7);
        Transform wheel = Player.Find("Pan/CenterPoint").transform;
        // Each wheel letter is recorded as its name plus its rounded local position.
        Func<Transform, string> slot = t => t.name + Mathf.RoundToInt(t.localPosition.x) + "," + Mathf.RoundToInt(t.localPosition.y);
        var before = wheel.Cast<Transform>().Select(slot).ToList();
        Player.Call("GameSceneUIManager.ShuffleBtnClicked");
        Player.Wait(1);
        var after = wheel.Cast<Transform>().Select(slot).ToList();
        Assert.NotEqual(before, after);
        // Substring(1) drops the one-letter name. The sorted positions must therefore be the same
        // set while the name-to-slot pairs differ. OWED is still accepted after the shuffle.
        Assert.Equal(before.Select(s => s.Substring(1)).OrderBy(s => s), after.Select(s => s.Substring(1)).OrderBy(s => s));
        Player.Swipe("OWED");
        Assert.Contains("OWED", Harness.Data.FilledWords);
    }

    [Fact]
    public void TheCoinWordsStarsPayOnlyOnTheHighestLevel()
    {
        // Level 9's coin word is TWO: its three stars pay 5 coins each as they are uncovered, the
        // first by TOW.
        StartAt(9, d => d.Coin = 100);
        // Counting the pieces split at "[star]" gives three stars at the start. TOW uncovers the
        // first for 105 coins, and TWO uncovers the other two for 115.
        Assert.Equal(3, Player.Show("Board").Split("[star]").Length - 1);
        Player.Swipe("TOW");
        Player.Wait(3);
        Assert.Equal(105, Harness.Data.Coin);
        Player.Swipe("TWO");
        Player.Wait(3);
        Assert.Equal(115, Harness.Data.Coin);
        Assert.DoesNotContain("[star]", Player.Show("Board"));

        // With the reached level set to 12, replaying level 9 shows no stars.
        StartAt(9, d => d.Level = 12);
        Assert.DoesNotContain("[star]", Player.Show("Board"));
    }

    [Fact]
    public void ClearingALevelOffersTheNextOne()
    {
        StartAt(7);
        Harness.Solve();
        Assert.Equal("Level Clear", Text("GameWinDlg/TitleText"));
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(2);
        // After Next, level 8 loads with the wheel letters A, P, R, T in name order and all eleven
        // cells hidden.
        Assert.Equal(8, Harness.Data.Level);
        Assert.Equal("Level 8", Text("GameSceneUI/levelLabel"));
        Assert.Equal("APRT", string.Concat(Player.Find("Pan/CenterPoint").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n)));
        Assert.Equal("...........", Board());
    }

    [Fact]
    public void TheLastLevelOfAChapterPaysTheBonusAndTheLastLevelEndsTheGame()
    {
        StartAt(10);
        Harness.Solve();
        // Level 10 closes a chapter: the title reads Chapter Clear, and Next pays 50 and moves to
        // chapter 2 at level 11 with its theme.
        Assert.Equal("Chapter Clear", Text("GameWinDlg/TitleText"));
        Assert.Equal("+50", Text("GameWinDlg/ChapterRewardNum"));
        int coins = Harness.Data.Coin;
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(4);
        Assert.Equal(coins + 50, Harness.Data.Coin);
        Assert.Equal(2, Harness.Data.Chapter);
        Assert.Equal("Level 11", Text("GameSceneUI/levelLabel"));
        Assert.Equal("Garden Walk", Text("GameSceneUI/chapterThemeText"));

        // Level 60 is the last level. Next opens MoreComingDlg and sets AllLevelPassed, and
        // quitting schedules the notification with id 20001.
        StartAt(60);
        Harness.Solve();
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(4);
        Assert.NotNull(Player.Find("MoreComingDlg"));
        Assert.True(Harness.Data.AllLevelPassed);
        Player.Quit();
        Assert.Contains(NotificationHelper.Scheduled, n => n.id == 20001);
    }

    [Fact]
    public void TheBoardComesBackAfterLeavingAndAfterARestartUnlessTheSaveDoesNotFitTheLevel()
    {
        string save = StartAt(7);
        Player.Swipe("DEW");
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Swipe("ODE");
        Player.Wait(2);
        string board = Board();
        // DEW, one hint and ODE give ".w...DEW", the hint having uncovered one w. The same board
        // must come back after going home and back, and again after a quit and restart, with ODE
        // still among the found extra words.
        Assert.Equal(".w...DEW", board);

        Player.Call("GameSceneUIManager.SettingBtnClicked");
        Player.Call("GameSettingDlg.BtnHomeClicked");
        Player.Wait(2);
        Assert.Equal("MainScene", Harness.Scene);
        Play();
        Assert.Equal(board, Board());
        Player.Swipe("ODE");
        Assert.Contains("\"You've found this extra word already!\"", Player.Show("TopCanvas"));

        Player.Quit();
        Harness.Start(save);
        Play();
        Assert.Equal(board, Board());
        Assert.Equal(new[] { "ODE" }, Harness.Data.FoundExtraWords);

        // A saved word that is not one of the level's answers makes the level start afresh.
        Harness.Data.FilledWords.Add("TOWN");
        // TOWN goes into the live list before the quit. On the restart the board is all hidden and
        // FilledWords is emptied.
        Player.Quit();
        Harness.Start(save);
        Play();
        Assert.Equal("........", Board());
        Assert.Empty(Harness.Data.FilledWords);
    }

    [Fact]
    public void EnoughExtraWordsLightThePrizeWhichPaysTheBoxReward()
    {
        // With 2 extra words already counted, ODE makes 3 of 3 and lights the prize. Collecting
        // pays 10 (100 to 110), resets the count and raises ExtraWordLevel to 1.
        StartAt(7, d =>
        {
            d.Coin = 100;
            d.LevelExtraWordFound = 2;
            d.FirstExtraWordTriggered = true;
        });
        Assert.Null(Player.Find("GameSceneUI/availableLight"));
        Player.Swipe("ODE");
        Player.Wait(2);
        Assert.NotNull(Player.Find("GameSceneUI/availableLight"));
        Player.Call("GameSceneUIManager.PrizeBtnClicked");
        Assert.Equal("3/3", Text("PrizeDlg/rewardProgress"));
        Assert.Equal("Collect", Text("PrizeDlg/nextBtnLabel"));
        Player.Call("PrizeDlg.BtnNextClicked");
        Player.Wait(3);
        Assert.Equal(110, Harness.Data.Coin);
        Assert.Equal(0, Harness.Data.LevelExtraWordFound);
        Assert.Equal(1, Harness.Data.ExtraWordLevel);
        Assert.Null(Player.Find("GameSceneUI/availableLight"));
    }

    [Fact]
    public void TheShippedLevelsPassTheLevelCheck()
    {
        Harness.StartAtMenu(d => { });
        // The level check reports on Console.Error, so that stream is redirected to a StringWriter
        // and Debug.Quiet is turned off. Both are restored in finally. The log must reach level 59
        // and must hold no run of hashes.
        var log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        Debug.Quiet = false;
        try
        {
            Player.Call("MainSceneUIManager.BtnCheckLevelClicked");
        }
        finally
        {
            Debug.Quiet = true;
            Console.SetError(error);
        }
        Assert.Contains("level 59", log.ToString());
        Assert.DoesNotContain("######", log.ToString());
    }
}
