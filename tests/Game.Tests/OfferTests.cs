/*
 * Drives the menu's entry pop-ups end to end through the Player helpers. Each test builds its save
 * with Arrange, which goes through Harness.StartAtMenu, so the arranged data is loaded by a real
 * restart. Edit changes the running game's data and saves it, and a following Harness.Start reads
 * it back the way a later session would. WithWeights and WithServer change shared state and put it
 * back in finally blocks: the static spin weights, a server.json file beside the test binaries and
 * the GAME_SERVER_URL variable. With test parallelization turned off in Harness, no other test
 * runs while these values are changed. Many asserts read dialog text through Player.Show and
 * compare quoted field values.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu's entry pop-ups: daily spin, super sale, welcome back, update notices, the rating
/// prompt and the quit question.
/// </summary>
public class OfferTests
{
    /// <summary>A save past the tutorials at the given level, started on the menu.</summary>
    private static string Arrange(int level, Action<UserDataStruct> edit = null)
    {
        // Both the reached and the current level and chapter are set, so the menu and Play agree
        // on one level. The tutorial fields mark the tutorials as done so the offers are what
        // opens. The edit runs last, so a test can override any of these fields.
        return Harness.StartAtMenu(d =>
        {
            d.Level = d.CurrentLevel = level;
            d.Chapter = d.CurrentChapter = LevelManager.Instance.GetChapter(level);
            d.TutorialProgress = 7;
            d.RewardVideoTutorialFinished = true;
            edit?.Invoke(d);
        });
    }

    private static void Edit(Action<UserDataStruct> edit)
    {
        // The edit goes to the running game's live data and is written out at once. The tests
        // follow each Edit with Harness.Start, so that startup reads the changed save.
        edit(Harness.Data);
        UserData.Instance.Save();
    }

    /// <summary>Spins the wheel from the menu, claims, closes; gives the reward text shown.</summary>
    private static string Spin()
    {
        // The first BtnClicked starts the wheel, and seven seconds let it stop before the info
        // text is read. The second BtnClicked claims the reward, and four seconds let the payout
        // finish before the dialog closes.
        Player.Call("MainSceneUIManager.BtnSpinClicked");
        Player.Call("DailySpinDlg.BtnClicked");
        Player.Wait(7);
        string info = Player.Show("DailySpinDlg/info");
        Player.Call("DailySpinDlg.BtnClicked");
        Player.Wait(4);
        Player.Call("DailySpinDlg.CloseBtnClicked");
        Player.Wait(1);
        return info;
    }

    /// <summary>Runs with the wheel's weights replaced, by wheel index.</summary>
    private static void WithWeights(int[] weights, Action body)
    {
        // DailySpinConfig.Rewards is static and later tests read it, so every weight is copied
        // first. Only the first weights.Length entries are replaced. The restore in finally writes
        // back all saved weights, even when the body throws.
        int[] saved = DailySpinConfig.Rewards.Select(r => r["weight"]).ToArray();
        try
        {
            for (int i = 0; i < weights.Length; i++) DailySpinConfig.Rewards[i]["weight"] = weights[i];
            body();
        }
        finally
        {
            for (int i = 0; i < saved.Length; i++) DailySpinConfig.Rewards[i]["weight"] = saved[i];
        }
    }

    /// <summary>Runs with the game server stand-in answering the version check with these values.</summary>
    private static void WithServer(int version, int force, string text, Action body)
    {
        // The server's answer is this JSON written over server.json. The file's old text is kept
        // here so it can be put back afterwards.
        string file = Path.Combine(AppContext.BaseDirectory, "server.json");
        string original = File.ReadAllText(file);
        // A free port is found by binding a loopback listener to port 0, reading the port the
        // system picked and releasing it again for GameServer.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        File.WriteAllText(file, "{\"version\":" + version + ",\"force\":" + force + ",\"text\":\"" + text + "\"}");
        GameServer.Start(port);
        // Pointing GAME_SERVER_URL at the new port makes the next Harness.Start query it. The
        // finally block restores port 9, where requests fail at once as Harness arranges.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
        try
        {
            body();
        }
        finally
        {
            GameServer.Stop();
            File.WriteAllText(file, original);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        }
    }

    [Fact]
    public void DailySpinOpensOnTheMenuPaysOnceAndComesBackTheNextDay()
    {
        // A level-10 save on the menu gets the daily spin as its first dialog.
        string save = Arrange(10);
        Assert.NotNull(Player.Find("DailySpinDlg"));
        string info = Spin();
        // The reward text is split after "earned " and at the next space, so "earned 100 coins"
        // gives 100, added to the 200 coins of a new save.
        int won = int.Parse(info.Split("earned ")[1].Split(' ')[0]);
        Assert.Equal(200 + won, Harness.Data.Coin);
        Assert.Null(Player.Find("MainSceneUI/spin"));
        Player.Quit();

        // After a restart on the same day the spin is marked used, and neither the dialog nor the
        // menu's spin button comes back.
        Harness.Start(save);
        Assert.True(Harness.Data.Spinned);
        Assert.Null(Player.Find("DailySpinDlg"));
        Assert.Null(Player.Find("MainSceneUI/spin"));

        // Moving the last login to yesterday makes the next start a new day, which offers the spin
        // again.
        Edit(d => d.LastLoginTime = DateTime.Today.AddDays(-1).Ticks);
        Harness.Start(save);
        Assert.NotNull(Player.Find("DailySpinDlg"));
    }

    [Fact]
    public void SpinRollsByWeightWithCoinsOnlyBelowFiftyAndNoSecondDiscountAmount()
    {
        // 20% off and 60% off outweigh 100 coins, which only a level below 50 may win.
        WithWeights(new[] { 0, 1000, 0, 1000, 1, 0 }, () =>
        {
            // With weights 0,1000,0,1000,1,0, index 4 is the coin entry the assert expects. 49 is
            // the highest level below 50, and no discount amount is recorded.
            Arrange(49);
            Assert.Contains("earned 100 coins", Spin());
            Assert.Equal(0, Harness.Data.HintDiscountAmount);
        });
        // With 60% off running, 20% off cannot come up, however heavy.
        WithWeights(new[] { 0, 1000, 0, 1, 0, 0 }, () =>
        {
            // An unexpired 60% discount is arranged and the roll can only hit index 3 again.
            // Instead of a second amount, the running discount keeps 60 and its duration becomes
            // twice Constants.HintDiscountDuration.
            Arrange(50, d =>
            {
                d.HintDiscountAmount = 60;
                d.HintDiscountDuration = Constants.HintDiscountDuration;
                d.HintDiscountInitTime = DateTime.Now.Ticks;
            });
            Assert.Contains("60% off", Spin());
            Assert.Equal(60, Harness.Data.HintDiscountAmount);
            Assert.Equal(2 * Constants.HintDiscountDuration, Harness.Data.HintDiscountDuration);
        });
    }

    [Fact]
    public void HintDiscountFromTheSpinCutsTheHintPriceForAnHourWithACountdown()
    {
        // Only index 3, the 60% off, has any weight, so the spin cannot land elsewhere.
        WithWeights(new[] { 0, 0, 0, 1, 0, 0 }, () =>
        {
            Arrange(50);
            Player.Call("MainSceneUIManager.BtnSpinClicked");
            Player.Call("DailySpinDlg.BtnClicked");
            Player.Wait(7);
            Player.Call("DailySpinDlg.BtnClicked");
            Assert.Contains("hint by 60% off for an hour", Player.Show("DailySpinDlg/info"));
            // With the video offered, the close button only closes.
            Player.Tap("DailySpinDlg/close");
            Player.Tap("DailySpinDlg/close");
            // After both taps the saved duration is a single Constants.HintDiscountDuration.
            Assert.Equal(Constants.HintDiscountDuration, Harness.Data.HintDiscountDuration);
            Player.Call("MainSceneUIManager.PlayBtnClicked");
            Player.Wait(3);
            // The full hint price is 25, as shown once the discount ends, and 60% off leaves 25 ×
            // 0.4 = 10. A countdown starting with 59: means less than a minute of the hour has
            // passed.
            Assert.Contains("discountedPrice \"10\"", Player.Show("GameSceneUI"));
            Assert.Contains("discountTime \"59:", Player.Show("GameSceneUI/discountTime"));

            // A sale that ends on the game screen leaves the countdown running.
            Harness.Data.SaleStartTimeStamp = DateTime.Now.AddSeconds(-SuperSaleConfig.SuperSaleTime).Ticks;
            // The sale's start is set a full SuperSaleTime back in the live data, so pressing its
            // button finds the sale over and the button goes away.
            Player.Call("GameSceneUIManager.SuperSaleBtnClicked");
            Player.Wait(2);
            Assert.Null(Player.Find("GameSceneUI/superSaleBtn"));
            // Moving the discount's start an hour back ends it. The 1.5-second wait lets the game
            // screen's timer notice, which restores the price of 25, hides the countdown and
            // resets the amount to 0.
            Harness.Data.HintDiscountInitTime = DateTime.Now.AddHours(-1).Ticks;
            Player.Wait(1.5f);
            Assert.Contains("discountedPrice \"25\"", Player.Show("GameSceneUI"));
            Assert.Null(Player.Find("GameSceneUI/discountTime"));
            Assert.Equal(0, Harness.Data.HintDiscountAmount);
        });
    }

    [Fact]
    public void SuperSaleShowsItsPackEndsRestsAndReturnsWithAnotherPack()
    {
        // Spinned is set so the daily spin does not come first. The super sale dialog then opens:
        // 80% off, 500 coins at $1.99, and a countdown just under two hours.
        string save = Arrange(20, d => d.Spinned = true);
        string dialog = Player.Show("SuperSaleDlg");
        Assert.Contains("discountText \"80%\"", dialog);
        Assert.Contains("coinText \"500\"", dialog);
        Assert.Contains("priceText \"$1.99\"", dialog);
        Assert.Contains("remainTm \"01:59:", dialog);
        Assert.NotNull(Player.Find("MainSceneUI/superSaleBtn"));

        // With the start a full SuperSaleTime back, the restart treats the sale as over: there is
        // no dialog and no menu button, and SaleStartTimeStamp is cleared to 0.
        Edit(d => d.SaleStartTimeStamp = DateTime.Now.AddSeconds(-SuperSaleConfig.SuperSaleTime).Ticks);
        Harness.Start(save);
        Assert.Null(Player.Find("SuperSaleDlg"));
        Assert.Null(Player.Find("MainSceneUI/superSaleBtn"));
        Assert.Equal(0, Harness.Data.SaleStartTimeStamp);

        Edit(d =>
        {
            // The cooldown is set 60 seconds short of SuperSaleCDTime, so one minute of rest
            // remains and no sale opens.
            d.SaleCDStartTimeStamp = DateTime.Now.AddSeconds(60 - SuperSaleConfig.SuperSaleCDTime).Ticks;
            d.FreshManSalePurchased = true;
        });
        Harness.Start(save);
        Assert.Null(Player.Find("SuperSaleDlg"));

        // Once the whole cooldown has passed a new sale is rolled. With FreshManSalePurchased set,
        // its type is 1 or 2, the dialog shows that entry's num from SuperSaleConfig.Sales, and
        // the cooldown stamp is cleared.
        Edit(d => d.SaleCDStartTimeStamp = DateTime.Now.AddSeconds(-SuperSaleConfig.SuperSaleCDTime).Ticks);
        Harness.Start(save);
        int type = Harness.Data.SuperSaleType;
        Assert.InRange(type, 1, 2);
        Assert.Contains("coinText \"" + SuperSaleConfig.Sales[type]["num"] + "\"", Player.Show("SuperSaleDlg"));
        Assert.Equal(0, Harness.Data.SaleCDStartTimeStamp);
    }

    [Fact]
    public void WelcomeBackPaysTheCoinsForTheDaysAwayThenOpensTheNextDialog()
    {
        // A quit only one day back shows no welcome back dialog.
        Arrange(20, d => d.LastQuitTime = DateTime.Now.AddDays(-1).Ticks);
        Assert.Null(Player.Find("WelcomeBackDlg"));

        // A tier is reached one day early: two days away pay the three-day coins.
        Arrange(20, d => d.LastQuitTime = DateTime.Now.AddDays(-2).Ticks);
        Assert.Contains("coinNum \"+50\"", Player.Show("WelcomeBackDlg"));
        Player.Call("WelcomeBackDlg.BtnOkClicked");
        Player.Wait(4);
        // The 200 coins of a new save plus the 50 shown give 250. After the payout the daily spin
        // follows as the next dialog.
        Assert.Equal(250, Harness.Data.Coin);
        Assert.Null(Player.Find("WelcomeBackDlg"));
        Assert.NotNull(Player.Find("DailySpinDlg"));
    }

    [Fact]
    public void NewerServerVersionShowsTheUpdateNoticeOnceWithCloseHiddenWhenForced()
    {
        // With GAME_SERVER_URL still on port 9 the version check fails, and no notice appears.
        string save = Arrange(5);
        Assert.Null(Player.Find("UpdateDlg"));
        // Version 13 with force 1 shows the notice without its close button. After a quit and
        // restart, the same version does not show it again.
        WithServer(13, 1, string.Empty, () =>
        {
            Harness.Start(save);
            Assert.NotNull(Player.Find("UpdateDlg"));
            Assert.Null(Player.Find("UpdateDlg/closeBtn"));
            Player.Quit();
            Harness.Start(save);
            Assert.Null(Player.Find("UpdateDlg"));
        });
        // A higher version, 14, shows the notice once more, and with force 0 its close button is
        // present.
        WithServer(14, 0, string.Empty, () =>
        {
            Harness.Start(save);
            Assert.NotNull(Player.Find("UpdateDlg/closeBtn"));
        });
    }

    [Fact]
    public void SaveFromAnOlderVersionGetsTheUpdateTextAndItsCoinsOnce()
    {
        // The save is marked as written by the version just before GeneralConfig.Version. Without
        // a server answer no reward dialog opens.
        string save = Arrange(5, d => d.PreviousVersion = GeneralConfig.Version - 1);
        Assert.Null(Player.Find("RewardUpdateDlg"));
        // The served text contains a slash, and the screen is expected to show it without the
        // slash. The payout is the starting 200 plus the price entry at
        // GameConfig.RewardUpdateCoinNum. A restart neither shows the dialog again nor pays a
        // second time.
        WithServer(GeneralConfig.Version, 0, "New levels/ every week", () =>
        {
            Harness.Start(save);
            Assert.Contains("updateText \"New levels every week\"", Player.Show("RewardUpdateDlg"));
            Player.Call("RewardUpdateDlg.BtnOkClicked");
            Player.Wait(4);
            int paid = 200 + GameConfig.Prices[GameConfig.RewardUpdateCoinNum];
            Assert.Equal(paid, Harness.Data.Coin);
            Player.Quit();
            Harness.Start(save);
            Assert.Null(Player.Find("RewardUpdateDlg"));
            Assert.Equal(paid, Harness.Data.Coin);
        });
    }

    /// <summary>Plays level 10 from the menu to the start of level 11.</summary>
    private static void WinLevelTen()
    {
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        Harness.Solve();
        // Solve waits for the win dialog. The five seconds after Next let level 11 load and its
        // entry dialogs open.
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(5);
    }

    [Fact]
    public void RatePromptAfterLevelElevenLeadsToTheStoreOrToMail()
    {
        // Spinned keeps the daily spin out of the way. Winning level 10 starts level 11, where the
        // having-fun question opens; Yes leads to the rating dialog, which opens a store URL.
        Arrange(10, d => d.Spinned = true);
        WinLevelTen();
        Player.Call("HavingFunDlg.BtnYesClicked");
        Player.Call("RateDlg.BtnRateClicked");
        Assert.Contains(Application.OpenedURLs, u => u.StartsWith("market://details?id="));

        // A second fresh save repeats the win. No leads to the contact form, whose send opens a
        // mailto URL to GeneralConfig.ContactUsEmail with the URL-encoded "Game Version: " line
        // and Application.version, and then closes the form.
        Arrange(10, d => d.Spinned = true);
        WinLevelTen();
        Player.Call("HavingFunDlg.BtnNoClicked");
        Player.Call("ContactUsDlg.BtnSendClicked");
        Assert.Contains(Application.OpenedURLs, u => u.StartsWith("mailto:" + GeneralConfig.ContactUsEmail) && u.Contains("Game%20Version%3A%20" + Application.version));
        Assert.Null(Player.Find("ContactUsDlg"));
    }

    [Fact]
    public void ComingBackFromRatingShowsTheRateRewardWhoseClaimPaysFiftyOnce()
    {
        Arrange(10, d => d.Spinned = true);
        WinLevelTen();
        Player.Call("HavingFunDlg.BtnYesClicked");
        Player.Call("RateDlg.BtnRateClicked");
        // A pause and resume stands for leaving for the store and coming back: the rating dialog
        // is gone and the rate reward is up. Its claim pays 50, and a second pause and resume does
        // not bring it back.
        Player.Execute("pause");
        Player.Execute("resume");
        Assert.Null(Player.Find("RateDlg"));
        int coins = Harness.Data.Coin;
        Player.Call("RateRewardDlg.BtnClaimClicked");
        Player.Wait(4);
        Assert.Equal(coins + 50, Harness.Data.Coin);
        Player.Execute("pause");
        Player.Execute("resume");
        Assert.Null(Player.Find("RateRewardDlg"));
    }

    [Fact]
    public void RatePromptComesAtLevelElevenOnceThenOnChapterStartsThreeDaysApart()
    {
        // IsShowRate is called directly against the live data, with no restart in between. Level
        // 11 qualifies until RateLevel records it.
        Arrange(11);
        UserDataStruct d = Harness.Data;
        Assert.True(GameLogic.Instance.IsShowRate(11));
        d.RateLevel = 11;
        Assert.False(GameLogic.Instance.IsShowRate(11));
        d.Level = d.CurrentLevel = 21;
        // At level 21 a last prompt 2 days back gives false and one 4 days back gives true, which
        // brackets the three days in the test name. Level 22 gives false with the same stamp.
        d.RateTimeStamp = DateTime.Now.AddDays(-2).Ticks;
        Assert.False(GameLogic.Instance.IsShowRate(21));
        d.RateTimeStamp = DateTime.Now.AddDays(-4).Ticks;
        Assert.True(GameLogic.Instance.IsShowRate(21));
        Assert.False(GameLogic.Instance.IsShowRate(22));
        // Recording 21 as RateLevel stops the prompt there. With the saved level at 10, level 1
        // gives false.
        d.RateLevel = 21;
        Assert.False(GameLogic.Instance.IsShowRate(21));
        d.Level = 10;
        Assert.False(GameLogic.Instance.IsShowRate(1));
    }

    [Fact]
    public void EscapeOnTheMenuAsksToQuitUnlessADialogIsUpAndYesEndsTheProgram()
    {
        // Escape on the menu opens the quit question, and No closes it. While the settings dialog
        // is open, Escape does not open it. After settings close, Escape and Yes end the program
        // within 0.1 seconds, which Player.Quitted reports.
        Arrange(5);
        Player.Key(KeyCode.Escape);
        Assert.NotNull(Player.Find("QuitDlg"));
        Player.Call("QuitDlg.BtnQuitNoClicked");
        Player.Call("MainSceneUIManager.BtnSettingClicked");
        Player.Key(KeyCode.Escape);
        Assert.Null(Player.Find("QuitDlg"));
        Player.Call("MainSettingDlg.Close");
        Player.Key(KeyCode.Escape);
        Player.Call("QuitDlg.BtnQuitYesClicked");
        Player.Wait(0.1f);
        Assert.True(Player.Quitted);
    }
}
