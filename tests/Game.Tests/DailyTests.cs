/*
 * Plays the daily challenge on a puzzle that the test class writes as today's challenge file,
 * driving the game through Harness and Player. The board is inspected through WordRegion's private
 * answerInfo map. The constructor keeps any file already there, and Dispose writes it back or
 * deletes the test file, so each test starts from Puzzle unless it overwrites the file itself.
 * StartAtMenu raises the player to the daily's level before the test's own arrangement runs, and
 * StartDaily and Play wait out the animations after each action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The daily challenge on a known puzzle written as today's challenge file: the butterfly, the
/// progress bar, the reward, what the button answers, resuming, the tutorial, and the day and
/// month change rules of the login check.
/// </summary>
public class DailyTests : IDisposable
{
    // Seven answers, so the bar's stages sit at 2, 3 and 4 butterflies. RAGED, the coin word,
    // crosses GEAR, AGED, RAG and GRADE.
    private const string Puzzle = "{\"BaseLetters\":\"EGDRA\",\"Row\":6,\"Col\":7,"
        + "\"Answers\":[\"RAG\",\"AGED\",\"DEAR\",\"DRAG\",\"GEAR\",\"GRADE\",\"RAGED\"],\"ExtraWords\":[\"AGE\",\"RED\"],"
        + "\"WordMap\":\" D     GEAR    A AGED RAG  R   E  AGRADE G\",\"CoinWord\":\"RAGED\",\"WordCoinNum\":5}";
    /// <summary>
    /// The file name is today's date as yyyyMMdd in the invariant culture, so the digits do not
    /// depend on the machine's locale. It sits under Resources/Challenges beside the test binaries
    /// and is computed when each test instance is built.
    /// </summary>
    private readonly string today = Path.Combine(AppContext.BaseDirectory, "Resources", "Challenges",
        DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".json");
    /// <summary>
    /// The earlier file's text, or null when there was none; Dispose uses it to decide between
    /// restoring and deleting.
    /// </summary>
    private readonly string kept;

    public DailyTests()
    {
        kept = File.Exists(today) ? File.ReadAllText(today) : null;
        File.WriteAllText(today, Puzzle);
    }

    public void Dispose()
    {
        if (kept != null) File.WriteAllText(today, kept);
        else File.Delete(today);
    }

    /// <summary>A player who has reached the daily's level, at the menu, the save arranged first.</summary>
    private static string StartAtMenu(Action<UserDataStruct> arrange)
    {
        return Harness.StartAtMenu(d =>
        {
            // MinimumLevelOfDaily indexes StartLevels to give the level the daily needs. It is set
            // before arrange runs, so a test can still override Level or CurrentLevel.
            d.Level = d.CurrentLevel = GameConfig.StartLevels[GameConfig.MinimumLevelOfDaily];
            arrange(d);
        });
    }

    private static void StartDaily()
    {
        Player.Call("MainSceneUIManager.BtnDailyChallengeClicked");
        Player.Wait(2);
    }

    private static void Play(string word)
    {
        Player.Swipe(word);
        Player.Wait(2);
    }

    /// <summary>
    /// Reads WordRegion's private answerInfo field by reflection. It maps each answer word to its
    /// cells in letter order, so index i is the word's i-th letter. The getter throws if the field
    /// is renamed or if WordRegion.Instance does not exist yet.
    /// </summary>
    private static Dictionary<string, List<Cell>> Words
    {
        get { return (Dictionary<string, List<Cell>>)typeof(WordRegion).GetField("answerInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WordRegion.Instance); }
    }

    private static Cell ButterflyCell
    {
        // The butterfly's cell is looked up from the saved word and letter index, so it follows
        // the save data and not the butterfly's drawn position.
        get { return Words[Harness.Data.CurrentButterflyWord][Harness.Data.CurrentButterflyWordIndex]; }
    }

    private static void AssertButterflyOn(Cell cell)
    {
        // Only x and y are compared, to three decimal places, so a butterfly drawn at another
        // depth in front of the letter still counts as on it.
        Vector3 at = WordRegion.Instance.butterFly.transform.position, letter = cell.letter.transform.position;
        Assert.Equal(letter.x, at.x, 3);
        Assert.Equal(letter.y, at.y, 3);
    }

    [Fact]
    public void DailyButtonOpensTodaysPuzzleWithItsBarAndButterfly()
    {
        StartAtMenu(d => d.IfDailyTutorialCompleted = true);
        Assert.True(MainSceneUIManager.Instance.btnDaily.activeSelf);
        StartDaily();

        Assert.Equal("GameScene", Harness.Scene);
        Assert.Equal(GameLogic.GameType.DailyChallenge, GameLogic.Instance.Type);
        Assert.Equal("Daily Challenge", GameSceneUIManager.Instance.chapterThemeText.text);
        // With seven answers the stages sit at 2, 3 and 4 butterflies. The bar starts with a fill
        // of 0.00 and no stage finished.
        Assert.Equal(new[] { 2, 3, 4 }, GameSceneUIManager.Instance.requiredBeans);
        string bar = Player.Show("GameSceneUI/dailyProgressBar");
        // Carriage returns are stripped so the expected tree text matches on any platform.
        Assert.Contains("Stage3\n    Text \"4\"", bar.Replace("\r", ""));
        Assert.Contains("(fill 0.00)", bar);
        Assert.DoesNotContain("Finished", bar);

        // The butterfly sits on its word's second letter, and the first letter is hinted.
        List<Cell> word = Words[Harness.Data.CurrentButterflyWord];
        Assert.Equal(1, Harness.Data.CurrentButterflyWordIndex);
        Assert.True(word[0].hinted && word[0].letter.activeSelf);
        Assert.False(word[1].letter.activeSelf);
        AssertButterflyOn(word[1]);
        // The tutorial is marked completed, so no tutorial instance should exist, and the engine
        // must have logged no exception during the whole start.
        Assert.Null(TutorialDailyGame.Instance);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ButterflyIsCollectedByItsWordOrAWordOverItsCellAndAHintRevealsItsCell()
    {
        StartAtMenu(d => d.IfDailyTutorialCompleted = true);
        // A known butterfly path, on which the hint below completes no word.
        UnityEngine.Random.InitState(12345);
        StartDaily();
        Animator wings = WordRegion.Instance.butterFly.GetComponent<Animator>();
        Player.Swipe(Harness.Data.CurrentButterflyWord);
        // The wings animate while the butterfly flies to its next cell and stop after the wait.
        // One butterfly out of seven answers gives a fill of about 0.14.
        Assert.True(wings.GetBool("moving"));
        Player.Wait(2);
        Assert.False(wings.GetBool("moving"));
        Assert.Equal(1, Harness.Data.ButterflyNum);
        Assert.Equal(1f / 7, GameSceneUIManager.Instance.fillImg.fillAmount, 2);
        AssertButterflyOn(ButterflyCell);

        // Returns an unfilled answer, other than the butterfly's own word, that passes through the
        // butterfly's cell, or null. The loop replays the current butterfly word, each time
        // collecting the butterfly and moving it on, until it lands on a crossing.
        Func<string> over = () => Words.Where(w => w.Key != Harness.Data.CurrentButterflyWord && w.Value.Contains(ButterflyCell)
            && !Harness.Data.DailyFilledWords.Contains(w.Key)).Select(w => w.Key).FirstOrDefault();
        while (over() == null) Play(Harness.Data.CurrentButterflyWord);
        int butterflies = Harness.Data.ButterflyNum;
        Cell cell = ButterflyCell;
        // Playing the crossing word collects the butterfly through the shared cell instead of
        // through its own word. The bar grows by another seventh, Stage1 reads Finished once the
        // count reaches 2, and the butterfly moves to a new cell.
        Play(over());
        Assert.Equal(butterflies + 1, Harness.Data.ButterflyNum);
        Assert.Equal((butterflies + 1f) / 7, GameSceneUIManager.Instance.fillImg.fillAmount, 2);
        Assert.Contains("Finished", Player.Show("GameSceneUI/dailyProgressBar/Stage1"));
        Assert.NotSame(cell, ButterflyCell);
        AssertButterflyOn(ButterflyCell);

        cell = ButterflyCell;
        int coins = Harness.Data.Coin;
        // A hint reveals the butterfly's cell at the hint price, and the butterfly leaves the
        // revealed cell for another one.
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(2);
        Assert.True(cell.hinted && cell.letter.activeSelf);
        Assert.Equal(coins - GameConfig.Prices[GameConfig.HintPrice], Harness.Data.Coin);
        Assert.NotSame(cell, ButterflyCell);
        AssertButterflyOn(ButterflyCell);

        // A second hint leaves the butterfly on its word's last hidden letter, which GRADE covers:
        // playing GRADE collects that butterfly once.
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(2);
        Assert.Single(Words[Harness.Data.CurrentButterflyWord], c => !c.letter.activeSelf);
        Assert.Equal("GRADE", over());
        butterflies = Harness.Data.ButterflyNum;
        Play("GRADE");
        Assert.Equal(butterflies + 1, Harness.Data.ButterflyNum);
    }

    [Fact]
    public void ButterflyGoesOnlyToAWordWithAHiddenLetter()
    {
        // ARE's letters are all in APE, PAPER and ERA, so playing those uncovers ARE without finding it.
        File.WriteAllText(today, "{\"BaseLetters\":\"EAPPR\",\"Row\":4,\"Col\":7,\"Answers\":[\"APE\",\"ARE\",\"ERA\",\"PEP\",\"PEAR\",\"PAPER\"],"
            + "\"ExtraWords\":[],\"WordMap\":\" PEP    E  APEPAPER   R  ERA\",\"CoinWord\":\"\",\"WordCoinNum\":0}");
        StartAtMenu(d => d.IfDailyTutorialCompleted = true);
        // The butterfly starts on ARE and goes on at random.
        UnityEngine.Random.InitState(1);
        StartDaily();
        // With seed 1 the butterfly starts on ARE. PAPER, APE and ERA together uncover every
        // letter of ARE without finding it. Two of those plays collect the butterfly, and it must
        // then sit on a letter that is still hidden, not on the uncovered ARE.
        Assert.Equal("ARE", Harness.Data.CurrentButterflyWord);
        Play("PAPER");
        Play("APE");
        Play("ERA");
        Assert.Equal(2, Harness.Data.ButterflyNum);
        Assert.False(ButterflyCell.letter.activeSelf);
        AssertButterflyOn(ButterflyCell);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ButterflyWithNoShownWordToGoToStaysGoneAndHintsGoOn()
    {
        // Two word pairs that do not touch: once the butterfly's pair is found it has nowhere to go.
        File.WriteAllText(today, "{\"BaseLetters\":\"EGDRA\",\"Row\":8,\"Col\":7,\"Answers\":[\"RAG\",\"GEAR\",\"DRAG\",\"AGED\"],"
            + "\"ExtraWords\":[],\"WordMap\":\"GEAR      A      G          DRAG     G      E      D    \",\"CoinWord\":\"\",\"WordCoinNum\":0}");
        string save = StartAtMenu(d => d.IfDailyTutorialCompleted = true);
        StartDaily();
        string[] words = { "RAG", "GEAR", "DRAG", "AGED" };
        // The array holds the two pairs side by side, so b ^ 1 is the other word of the
        // butterfly's pair, and b ^ 2 and b ^ 3 form the other pair. For example, b = 2 (DRAG)
        // gives 3 (AGED), then 0 (RAG) and 1 (GEAR).
        int b = Array.IndexOf(words, Harness.Data.CurrentButterflyWord);
        Play(words[b]);
        Play(words[b ^ 1]);
        Assert.Equal(2, Harness.Data.ButterflyNum);
        // Once its pair is found, the butterfly object is gone instead of moved, and the restart
        // must not bring it back.
        Assert.Null(Player.Find("Butterfly"));
        Player.Quit();

        Harness.Start(save);
        StartDaily();
        Assert.Null(Player.Find("Butterfly"));
        Play(words[b ^ 2]);
        // Counts distinct cells with a visible letter, so a cell shared by two words counts once.
        // A hint must still reveal exactly one more cell when there is no butterfly.
        Func<int> shown = () => Words.Values.SelectMany(c => c).Distinct().Count(c => c.letter.activeSelf);
        int before = shown();
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(2);
        Assert.Equal(before + 1, shown());
        Play(words[b ^ 3]);
        // The last word completes the daily, and the butterfly count stays at 2.
        Assert.True(Harness.Data.IfDailyCompleted);
        Assert.Equal(2, Harness.Data.ButterflyNum);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FinishingPaysTheDailyRewardRecordsTheDayAndDailySceneKeepsThemAndGoesBackToTheMenu()
    {
        string save = StartAtMenu(d => d.IfDailyTutorialCompleted = d.RewardVideoTutorialFinished = true);
        StartDaily();
        // RAG uncovers a star of the coin word first; the coin word is played last.
        Harness.Solve();

        // Solving opens DailyWinDlg, marks the daily complete and adds today's day of the month to
        // MonthlyProgress. The reward is paid only when Continue is pressed, and that press also
        // loads DailyScene.
        Assert.True(Player.Find("Dialogs/DailyWinDlg") != null);
        Assert.True(Harness.Data.IfDailyCompleted);
        Assert.Contains(DateTime.Today.Day, Harness.Data.MonthlyProgress);
        int coins = Harness.Data.Coin;
        Player.Call("DailyWinDlg.BtnContinueClicked");
        Player.Wait(3);
        Assert.Equal(coins + GameConfig.Prices[GameConfig.DailyReward], Harness.Data.Coin);
        Assert.Equal("DailyScene", Harness.Scene);
        // The first visit shows the daily screen's tutorial until it is finished.
        Player.Call("TutorialDailyUI.FinishTutorial");
        Assert.True(Harness.Data.IfDailyUITutorialCompleted);
        // Only the daily canvas is up, its label showing the coins; the win is saved on pause and quit.
        Assert.Equal("UI\n  DailySceneUI(Clone)\n    coinImg [sprite]\n    coinLabel \"" + Harness.Data.Coin
            + "\"\n  Dialogs(Clone)\n  TutorialManager(Clone)\n", Player.Show("MyGame/UI").Replace("\r", ""));
        // The coins are read after the tutorial and before the pause, so the restart can show that
        // the pause saved them.
        coins = Harness.Data.Coin;
        Player.Execute("pause");
        Player.Quit();

        Harness.Start(save);
        Assert.Equal(coins, Harness.Data.Coin);
        // On the same day the daily stays completed, so the button opens DailyCompleteDlg. From a
        // normal game, the settings dialog's bonus button reaches DailyScene without the daily
        // screen's tutorial, and Escape returns to MainScene.
        StartDaily();
        Assert.True(Player.Find("Dialogs/DailyCompleteDlg") != null);
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        Player.Key(KeyCode.Escape);
        Player.Call("GameSettingDlg.BtnDailyChallengeBonusClicked");
        Player.Wait(2);
        Assert.Equal("DailyScene", Harness.Scene);
        Assert.Null(Player.Find("TutorialDailyUI(Clone)"));
        Player.Key(KeyCode.Escape);
        Player.Wait(2);
        Assert.Equal("MainScene", Harness.Scene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ButtonShowsDailyCompleteAfterARestartTheSameDayAndUpdateWithoutAChallengeFile()
    {
        // LastLoginTime is today, so the login check keeps the completed flag, and the button
        // answers with DailyCompleteDlg without leaving MainScene.
        StartAtMenu(d => { d.IfDailyCompleted = true; d.LastLoginTime = DateTime.Today.Ticks; });
        StartDaily();
        Assert.True(Player.Find("Dialogs/DailyCompleteDlg") != null);
        Assert.Equal("MainScene", Harness.Scene);

        // A stored login month in a later year than today's is not played either.
        StartAtMenu(d => { d.LastLoginTime = DateTime.Today.Ticks; d.LastLoginYear = DateTime.Today.Year + 1; });
        StartDaily();
        Assert.True(Player.Find("Dialogs/DailyCompleteDlg") != null);
        Assert.Equal("MainScene", Harness.Scene);

        // Without today's file the button offers UpdateDlg instead of a puzzle. File.Delete does
        // not throw when Dispose later deletes a file that is missing.
        File.Delete(today);
        StartAtMenu(d => { });
        StartDaily();
        Assert.True(Player.Find("Dialogs/UpdateDlg") != null);
        Assert.Equal("MainScene", Harness.Scene);
    }

    [Fact]
    public void FirstDailyShowsItsTutorialAndLeavingMidPuzzleKeepsBoardAndButterfly()
    {
        // While the tutorial runs, TutorialDailyGame's text names the butterfly word. Playing
        // another answer first leaves DailyFilledWords empty, and only the butterfly word
        // completes the tutorial and shows its second panel.
        string save = StartAtMenu(d => { });
        StartDaily();
        string butterflyWord = Harness.Data.CurrentButterflyWord;
        Assert.Contains(butterflyWord, TutorialDailyGame.Instance.infoText.text);
        Play(GameLogic.Instance.LevelData.Answers.First(w => w != butterflyWord));
        Assert.Empty(Harness.Data.DailyFilledWords);
        Play(butterflyWord);
        Assert.True(Harness.Data.IfDailyTutorialCompleted);
        Assert.True(TutorialDailyGame.Instance.info2.activeSelf);
        Player.Call("TutorialDailyGame.FinishTutorial");
        Assert.Null(TutorialDailyGame.Instance);

        Player.Call("GameSceneUIManager.HintBtnClicked");
        Player.Wait(2);
        // Encodes each word's cells as F for filled, H for hinted or - for hidden, sorted by word,
        // so the whole board compares as one string across the restart.
        Func<string> board = () => string.Join(",", Words.OrderBy(w => w.Key).Select(w => w.Key + ":"
            + string.Concat(w.Value.Select(c => c.filled ? 'F' : c.hinted ? 'H' : '-'))));
        string before = board();
        string word = Harness.Data.CurrentButterflyWord;
        int index = Harness.Data.CurrentButterflyWordIndex;
        Player.Quit();

        // Reopening the daily after a restart must rebuild the same board, list only the butterfly
        // word as filled, and put the butterfly back on the saved word and letter, with no
        // tutorial.
        Harness.Start(save);
        StartDaily();
        Assert.Equal(before, board());
        Assert.Equal(new[] { butterflyWord }, Harness.Data.DailyFilledWords);
        Assert.Equal(word, WordRegion.Instance.currButterflyWord);
        Assert.Equal(index, Harness.Data.CurrentButterflyWordIndex);
        AssertButterflyOn(ButterflyCell);
        Assert.Null(TutorialDailyGame.Instance);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NewDayResetsTheDailyAndNewMonthAlsoItsBeansAndBonuses()
    {
        // A save from a daily played yesterday in the current month: the day flags are set, with
        // four butterflies, three beans, the first bonus claimed and day 1 in MonthlyProgress.
        Action<UserDataStruct> played = d =>
        {
            d.IfDailyCompleted = d.IfPlayedDailyToday = d.DailyHasSavedProgress = d.Spinned = true;
            d.ButterflyNum = 4;
            d.BeanNum = 3;
            d.DailyBonusClaimed[0] = true;
            d.MonthlyProgress.Add(1);
            d.LastLoginTime = DateTime.Today.AddDays(-1).Ticks;
            d.LastLoginYear = DateTime.Today.Year;
            d.LastLoginMonth = DateTime.Today.Month;
        };
        // A new day clears the day flags and butterflies but keeps the beans, claimed bonuses and
        // month progress, and it moves LastLoginTime to today.
        StartAtMenu(played);
        UserDataStruct data = Harness.Data;
        Assert.False(data.IfDailyCompleted || data.IfPlayedDailyToday || data.DailyHasSavedProgress || data.Spinned);
        Assert.Equal(0, data.ButterflyNum);
        Assert.Equal(3, data.BeanNum);
        Assert.True(data.DailyBonusClaimed[0]);
        Assert.Equal(new[] { 1 }, data.MonthlyProgress);
        Assert.Equal(DateTime.Today.Ticks, data.LastLoginTime);

        // The same save dated in the previous month, which in January falls in the previous year.
        // This also resets beans, bonuses and MonthlyProgress, and today's month and year are
        // stored.
        DateTime lastMonth = DateTime.Today.AddMonths(-1);
        StartAtMenu(d => { played(d); d.LastLoginYear = lastMonth.Year; d.LastLoginMonth = lastMonth.Month; });
        data = Harness.Data;
        Assert.False(data.IfDailyCompleted);
        Assert.Equal(0, data.BeanNum);
        Assert.False(data.DailyBonusClaimed[0]);
        Assert.Empty(data.MonthlyProgress);
        Assert.Equal(DateTime.Today.Month, data.LastLoginMonth);
        Assert.Equal(DateTime.Today.Year, data.LastLoginYear);
    }
}
