/*
 * Checks the shop and the ads from the outside, through dialog text, saved data and the lines the
 * ad code prints to the console. The constructor sends Console.Out to a StringWriter and Dispose
 * puts the old writer back. xUnit builds a new instance for every test, so each test reads only
 * its own output, and it clears the buffer before the part it checks. Tests that expect a paid
 * purchase set StandardPurchasingModule.ApproveForTests first.
 */
using System;
using System.IO;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The shop (paid only through the billing stand-in's test switch) and the ads: reward videos
/// and their rewards, interstitials and the banner, as the ad stand-in prints them.
/// </summary>
public class ShopTests : IDisposable
{
    /// <summary>
    /// The console line printed when an interstitial is displayed; tests look for it in the
    /// captured output.
    /// </summary>
    private const string InterstitialShown = "interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown";
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    public ShopTests()
    {
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    [Fact]
    public void ShopListsPacksDeclinesAnUnpaidPurchaseAndRestores()
    {
        Harness.StartAtMenu(d => { });
        Player.Call("MainSceneUIManager.BtnShopClicked");
        string shop = Player.Show("ShopDlg");
        Assert.Contains("coinNum \"200\"", shop);
        Assert.Contains("coinNum \"6500\"", shop);
        Assert.Contains("price \"$19.99\"", shop);

        // Without approval, the buy puts up the mask. A second later the mask is down, no coins
        // were added and nothing was spent.
        Player.Call("ShopDlg.BtnBuyClicked 0");
        Assert.True(MaskDlg.Instance.gameObject.activeSelf);
        Player.Wait(1);
        Assert.False(MaskDlg.Instance.gameObject.activeSelf);
        Assert.Equal(200, Harness.Data.Coin);
        Assert.Equal(0, Harness.Data.MoneySpend);

        // The end of a restore hides the mask, here one that a pending buy has put up.
        Player.Call("ShopDlg.BtnBuyClicked 0");
        Player.Call("ShopDlg.BtnRestoreClicked");
        Assert.False(MaskDlg.Instance.gameObject.activeSelf);

        // A buy was tried, so closing offers no video.
        Player.Call("ShopDlg.CloseShopDlg");
        Assert.Null(Player.Find("RewardVideoDlg"));
    }

    [Fact]
    public void PaidCoinPackAddsItsCoinsAndIsSaved()
    {
        string save = Harness.StartAtMenu(d => { });
        StandardPurchasingModule.ApproveForTests = true;
        Player.Call("MainSceneUIManager.BtnShopClicked");
        // Pack 2 adds 1200 coins to the 200 of a new save and records 499 as MoneySpend. A restart
        // keeps the 1400.
        Player.Call("ShopDlg.BtnBuyClicked 2");
        Player.Wait(2);
        Assert.Equal(1400, Harness.Data.Coin);
        Assert.Equal(499, Harness.Data.MoneySpend);
        Assert.Contains("coin \"1400\"", Player.Show("MainSceneUI"));
        Assert.False(MaskDlg.Instance.gameObject.activeSelf);

        Harness.Start(save);
        Assert.Equal(1400, Harness.Data.Coin);
    }

    [Fact]
    public void NoAdsItemTakesTheBannerAndInterstitialsAway()
    {
        string save = Harness.StartAtMenu(d => { });
        Assert.True(ElbeLorAdManager.Instance.bannerActive);
        StandardPurchasingModule.ApproveForTests = true;
        Player.Call("MainSceneUIManager.BtnShopClicked");
        // Item 5 removes ads: the banner goes away, the coins stay at 200 and 299 is spent. After
        // the restart no " shown" line is printed at all.
        Player.Call("ShopDlg.BtnBuyClicked 5");
        Player.Wait(1);
        Assert.True(Harness.Data.RemoveAdPurchased);
        Assert.False(ElbeLorAdManager.Instance.bannerActive);
        Assert.Equal(200, Harness.Data.Coin);
        Assert.Equal(299, Harness.Data.MoneySpend);

        output.GetStringBuilder().Clear();
        Harness.Start(save);
        Assert.False(ElbeLorAdManager.Instance.bannerActive);
        Assert.DoesNotContain(" shown", output.ToString());
    }

    [Fact]
    public void SalePackEndsTheFirstBuySale()
    {
        Harness.StartAtMenu(d =>
        {
            // Sale type 0 is arranged as running, and the shop shows its 500-coin text. Buying it
            // pays 500 (200 to 700), spends 199, ends the sale and starts its cooldown.
            // GetSaleType then no longer gives 0, so the reopened shop shows no sale.
            d.SuperSaleType = 0;
            d.SaleStartTimeStamp = DateTime.Now.Ticks;
        });
        StandardPurchasingModule.ApproveForTests = true;
        Player.Call("MainSceneUIManager.BtnShopClicked");
        Assert.Contains("superSaleText \"500\"", Player.Show("ShopDlg"));
        Player.Call("ShopDlg.BtnSuperSaleClicke");
        Player.Wait(1);
        Assert.Equal(700, Harness.Data.Coin);
        Assert.Equal(199, Harness.Data.MoneySpend);
        Assert.True(Harness.Data.FreshManSalePurchased);
        Assert.Equal(0, Harness.Data.SaleStartTimeStamp);
        Assert.NotEqual(0, Harness.Data.SaleCDStartTimeStamp);
        Assert.NotEqual(0, SuperSaleManager.GetSaleType());

        Player.Call("ShopDlg.CloseShopDlg");
        Player.Call("MainSceneUIManager.BtnShopClicked");
        Assert.DoesNotContain("superSaleText", Player.Show("ShopDlg"));
    }

    [Fact]
    public void ClosingTheShopOffersAVideoThatPaysCoins()
    {
        Harness.StartAtMenu(d => { });
        Player.Call("MainSceneUIManager.BtnShopClicked");
        Player.Call("ShopDlg.CloseShopDlg");
        // Closing the shop without a buy offers the video. Its reward is read off the dialog, must
        // lie between 1 and the GameConfig.RewardVideoCoinNum price, and is paid on OK without
        // leaving the menu.
        Player.Call("RewardVideoDlg.BtnOkClicked");
        Player.Wait(1);
        int reward = int.Parse(RewardVideoCoinDlg.Instance.rewardNum.text.TrimStart('+'));
        Assert.InRange(reward, 1, GameConfig.Prices[GameConfig.RewardVideoCoinNum]);
        Player.Call("RewardVideoCoinDlg.BtnOkClicked");
        Player.Wait(3);
        Assert.Equal(200 + reward, Harness.Data.Coin);
        Assert.Equal("MainScene", Harness.Scene);
        // The next video is loaded again.
        Assert.True(ElbeLorAdManager.Instance.IsRewardVideoLoaded());
    }

    [Fact]
    public void GameScreenVideoButtonComesAtItsLevel()
    {
        Harness.StartAtMenu(d =>
        {
            // The save sits one level below the start level of GameConfig.RewardVideoStartLevel,
            // so the game screen has no video button until that level is won.
            d.Level = d.CurrentLevel = GameConfig.StartLevels[GameConfig.RewardVideoStartLevel] - 1;
            d.RewardVideoTutorialFinished = true;
        });
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        Assert.Null(Player.Find("GameSceneUI/rewardVideoBtn"));
        Harness.Solve();
        Player.Call("GameWinDlg.BtnNextClicked");
        Player.Wait(3);
        Assert.NotNull(Player.Find("GameSceneUI/rewardVideoBtn"));

        Player.Call("GameSceneUIManager.RewardVideoBtnClicked");
        Assert.NotNull(Player.Find("RewardVideoDlg"));
    }

    [Fact]
    public void SpinVideoGrantsAnotherSpin()
    {
        Harness.StartAtMenu(d => d.Level = d.CurrentLevel = 10);
        DailySpinDlg shown = DailySpinDlg.Instance;
        Assert.True(shown.gameObject.activeSelf);
        // The video grants another spin: RewardSpinUsed is set, Spinned is cleared, and a new
        // dialog instance is shown.
        Player.Call("DailySpinDlg.BtnWatchVideoClicked");
        Player.Wait(1);
        Assert.True(Harness.Data.RewardSpinUsed);
        Assert.False(Harness.Data.Spinned);
        Assert.NotSame(shown, DailySpinDlg.Instance);
        Assert.True(DailySpinDlg.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void ChapterClearVideoPaysOneAndAFifthTheBonusWithoutAnInterstitial()
    {
        Harness.StartAtMenu(d =>
        {
            d.Level = d.CurrentLevel = 10;
            d.RewardVideoTutorialFinished = true;
            d.Spinned = true;
        });
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        // Output is cleared after the level starts, so only lines from the win onward count. The
        // chapter bonus of 50 shows as +60 for the video, 50 × 1.2. The video pays it and moves on
        // to level 11 without an interstitial.
        output.GetStringBuilder().Clear();
        Harness.Solve();
        Assert.Contains("ShareReward \"+60\"", Player.Show("GameWinDlg"));
        int coins = Harness.Data.Coin;
        Player.Call("GameWinDlg.BtnWatchVideoClicked");
        Player.Wait(3);
        Assert.Equal(coins + 60, Harness.Data.Coin);
        Assert.Equal(11, Harness.Data.CurrentLevel);
        Assert.DoesNotContain(InterstitialShown, output.ToString());
    }

    [Fact]
    public void InterstitialShowsAfterALevelWinAndAtAStartFromLaunchOnly()
    {
        string save = Harness.NewSaveFolder();
        // A new save with nothing arranged is solved right after its first start. Winning and
        // pressing Next shows an interstitial.
        Harness.Start(save);
        Harness.Solve();
        Player.Call("GameWinDlg.BtnNextClicked");
        Assert.Contains(InterstitialShown, output.ToString());

        output.GetStringBuilder().Clear();
        // A restart opens the menu and shows an interstitial at launch. Going home from the game
        // screen later shows none.
        Harness.Start(save);
        Assert.Equal("MainScene", Harness.Scene);
        Assert.Contains(InterstitialShown, output.ToString());

        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        output.GetStringBuilder().Clear();
        Player.Call("GameSceneUIManager.SettingBtnClicked");
        Player.Call("GameSettingDlg.BtnHomeClicked");
        Player.Wait(3);
        Assert.Equal("MainScene", Harness.Scene);
        Assert.DoesNotContain(InterstitialShown, output.ToString());
    }
}
