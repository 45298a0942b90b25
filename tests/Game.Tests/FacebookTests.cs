/*
 * Runs the Facebook flows from the menu against a game server started in-process on a free
 * loopback port. The server's address is passed to the game through the GAME_SERVER_URL
 * environment variable. The static constructor runs Harness's class constructor first, so
 * Harness's default address cannot overwrite the one set here. Dispose stops the server, turns
 * forced share cancellation off and restores the variable's earlier value. Each test starts at the
 * menu, logs in through the menu button and checks coins, saves and dialog trees, while CloudLevel
 * asks the server directly for the account's stored level.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook through the menu, with the game server stand-in running in-process. The test user
/// (100001) has friends 100002-100006 at levels 14, 7, 23, 3 and none, and gift requests
/// 300001-300003 from 100002, 100004 and 100005.
/// </summary>
public class FacebookTests : IDisposable
{
    /// <summary>
    /// The value from before the tests, possibly null, so Dispose can restore it; setting a
    /// variable to null removes it.
    /// </summary>
    private readonly string serverBefore = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
    private readonly string server;

    /// <summary>Harness sets its closed-port default first, so the tests' address is not overwritten.</summary>
    static FacebookTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(Harness).TypeHandle);
    }

    public FacebookTests()
    {
        // Binding to port 0 lets the system choose a free loopback port, which is read and then
        // released so the game server can bind it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        GameServer.Start(port);
        server = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
    }

    public void Dispose()
    {
        GameServer.Stop();
        FB.CancelShareForTests = false;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverBefore);
    }

    private static FacebookUtilities Fb
    {
        get { return FacebookUtilities.Instance; }
    }

    /// <summary>Logs in and runs the frames the game server's answers take.</summary>
    private static void LogIn()
    {
        Player.Call("MainSceneUIManager.BtnFacebookClicked");
        Player.Wait(0.1f);
    }

    private static bool Shown(string path)
    {
        return Player.Find(path) != null;
    }

    private string CloudLevel()
    {
        // Blocks on Result; the answer is a JSON object mapping the account id to its stored
        // level.
        return new HttpClient().GetStringAsync(server + "/levels?ids=100001").Result;
    }

    /// <summary>A player at level 7 with a full prize box (a base reward of 10) opens PrizeDlg.</summary>
    private static void OpenFullPrizeBox()
    {
        Harness.StartAtMenu(d =>
        {
            d.TutorialProgress = 7;
            d.Level = d.CurrentLevel = 7;
            d.RewardVideoTutorialFinished = d.SpinnerTutorialDisplayed = d.FirstExtraWordTriggered = true;
            d.Coin = 100;
            // With three extra words found and the first-extra-word flag set, the prize box is
            // full and the dialog offers Collect.
            d.LevelExtraWordFound = 3;
        });
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(2);
        Player.Call("GameSceneUIManager.PrizeBtnClicked");
        Assert.Contains("nextBtnLabel \"Collect\"", Player.Show("PrizeDlg"));
    }

    [Fact]
    public void PrizeBoxShareIsMadeAndPaysTheShareRewardOnce()
    {
        // Sharing a full box adds 15 to the 100 coins, raises ExtraWordLevel to 1 and closes the
        // dialog.
        OpenFullPrizeBox();
        Player.Call("PrizeDlg.BtnShareClicked");
        Player.Wait(5);
        Assert.Equal(115, Harness.Data.Coin);
        Assert.Equal(1, Harness.Data.ExtraWordLevel);
        Assert.False(Shown("PrizeDlg"));

        // A share before the box is full again pays nothing.
        Player.Call("GameSceneUIManager.PrizeBtnClicked");
        // After collecting, the extra word count is back at 0, so a second share changes neither
        // the coins nor the level.
        Player.Call("PrizeDlg.BtnShareClicked");
        Player.Wait(5);
        Assert.Equal(115, Harness.Data.Coin);
        Assert.Equal(0, Harness.Data.LevelExtraWordFound);
        Assert.Equal(1, Harness.Data.ExtraWordLevel);
    }

    [Fact]
    public void CancelledPrizeBoxShareGivesTheButtonsBackAndPaysNothing()
    {
        OpenFullPrizeBox();
        // A forced cancel must leave the coins and the level as they were and make the close
        // button tappable again.
        FB.CancelShareForTests = true;
        Player.Call("PrizeDlg.BtnShareClicked");
        Player.Wait(5);
        Assert.Equal(100, Harness.Data.Coin);
        Assert.Equal(0, Harness.Data.ExtraWordLevel);
        Assert.Equal("tapped PrizeDlg/closeBtn", Player.Tap("PrizeDlg/closeBtn"));
    }

    [Fact]
    public void LoginHidesTheButtonAndPaysTheBonusOncePerAccount()
    {
        Harness.StartAtMenu(d => { });
        Assert.True(Shown("VerticalButtons/Facebook"));
        // Login hides the menu's Facebook button, stores account id 100001 and shows the
        // first-time bonus, which is paid on confirm.
        LogIn();
        Assert.True(Fb.CheckFacebookLogin());
        Assert.False(Shown("VerticalButtons/Facebook"));
        Assert.Equal("100001", Harness.Data.FacebookID);
        Assert.True(Shown("LoginNoticeDlg/firstTimeLoginBonus"));
        int coins = Harness.Data.Coin;
        Player.Call("LoginNoticeDlg.BtnConfirm");
        Player.Wait(5);
        Assert.Equal(coins + GameConfig.Prices[GameConfig.FacebookLoginReward], Harness.Data.Coin);
        Assert.False(Shown("LoginNoticeDlg"));

        // A second login of the same account shows the notice without the bonus and pays nothing
        // more.
        LogIn();
        Assert.True(Shown("LoginNoticeDlg"));
        Assert.False(Shown("LoginNoticeDlg/firstTimeLoginBonus"));
        Player.Call("LoginNoticeDlg.BtnConfirm");
        Player.Wait(5);
        Assert.Equal(coins + GameConfig.Prices[GameConfig.FacebookLoginReward], Harness.Data.Coin);
        Assert.False(Shown("LoginNoticeDlg"));

        // Another device at the same level: the account's save is in the cloud, so no bonus.
        Harness.StartAtMenu(d => { });
        LogIn();
        Assert.True(Shown("LoginNoticeDlg"));
        Assert.False(Shown("LoginNoticeDlg/firstTimeLoginBonus"));
    }

    [Fact]
    public void FriendListRanksFriendsAndSendsGiftsOncePerDay()
    {
        // At level 10 the player ranks third among friends at 23, 14, 7 and 3. Friend 100006, who
        // has no level, gets no row but still receives a gift from send-all.
        string save = Harness.StartAtMenu(d => d.Level = 10);
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Transform rows = Player.Find("FriendListDlg/slideArea").transform;
        Assert.Equal(new[] { "100004", "100002", "100001", "100003", "100005" }, rows.Cast<Transform>().Select(r => r.name));
        Assert.Contains("Level  23", Player.Show("FriendListDlg/slideArea/100004"));
        Assert.Contains("RankText \"4\"", Player.Show("FriendListDlg/slideArea/100003"));

        // Sending to one friend disables that button. Send-all covers the rest, leaving no row
        // with a SendGift button and recording each of the five ids once.
        Player.Tap("FriendListDlg/slideArea/100002/SendGift");
        Assert.False(rows.Find("100002/SendGift").GetComponent<UnityEngine.UI.Button>().interactable);
        Player.Call("FriendListDlg.BtnSendToAllFrndsClicked");
        Assert.DoesNotContain("SendGift (button)", Player.Show("FriendListDlg"));
        Assert.Equal(new[] { "100002", "100003", "100004", "100005", "100006" }, Harness.Data.SentFriends.OrderBy(id => id));
        Assert.Equal(5, Harness.Data.GiftsSent);

        // A restart on the same day keeps the sent list. Moving LastLoginTime to yesterday and
        // saving makes the next start clear the list and enable the buttons again.
        Harness.Start(save);
        Assert.Equal(5, Harness.Data.SentFriends.Count);
        Harness.Data.LastLoginTime = DateTime.Today.AddDays(-1).Ticks;
        UserData.Instance.Save();
        Harness.Start(save);
        Assert.Empty(Harness.Data.SentFriends);
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Assert.True(Player.Find("FriendListDlg/slideArea/100002/SendGift").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void InboxCollectsGiftsOneByOneAndAllForGood()
    {
        string save = Harness.StartAtMenu(d => { });
        LogIn();
        // The three requests show as 3 on the inbox badge. Collecting 300002 pays one gift,
        // removes its row and lowers the badge to 2.
        Assert.Contains("MessageNum \"3\"", Player.Show("btnInbox"));
        int coins = Harness.Data.Coin, gift = GameConfig.Prices[GameConfig.SendGiftReward];
        Player.Call("MainSceneUIManager.BtnInboxClicked");
        Player.Tap("InboxDlg/slideArea/300002/Collect");
        Assert.Equal(coins + gift, Harness.Data.Coin);
        Assert.False(Shown("InboxDlg/slideArea/300002"));
        Assert.Contains("MessageNum \"2\"", Player.Show("btnInbox"));

        // Collect-all pays the other two gifts, empties the messages and the list, shows the
        // no-message text and clears the red dot. After a restart and a frame for the server's
        // answer, they must not come back.
        Player.Call("InboxDlg.BtnCollectAllClicked");
        Assert.Equal(coins + 3 * gift, Harness.Data.Coin);
        Assert.Empty(Fb.messages);
        Assert.Empty(Player.Find("InboxDlg/slideArea").transform.Cast<Transform>());
        Assert.True(Shown("InboxDlg/noMsgInfo"));
        Assert.False(Shown("btnInbox/RedPoint"));

        Harness.Start(save);
        Player.Wait(0.1f);
        Assert.Empty(Fb.messages);
        Assert.False(Shown("btnInbox/RedPoint"));
    }

    [Fact]
    public void InviteSendsToTheSelectedFriends()
    {
        Harness.StartAtMenu(d => { });
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Player.Call("FriendListDlg.BtnInviteFriendsClicked");
        // Friend 200003 starts checked, and turning select-all off unchecks it. After 200003 is
        // checked by hand, turning select-all back on must leave it checked, and three invites are
        // sent in total.
        Assert.Contains("invite-200003 (on)", Player.Show("InviteFriendsDlg"));
        Player.Tap("InviteFriendsDlg/selectAll");
        Player.Call("InviteFriendsDlg.ToggleAll");
        Assert.Contains("invite-200003 (off)", Player.Show("InviteFriendsDlg"));
        // A friend checked by hand stays invited when select-all comes back on.
        Player.Tap("InviteFriendsDlg/slideArea/invite-200003");
        Player.Tap("InviteFriendsDlg/selectAll");
        Player.Call("InviteFriendsDlg.ToggleAll");
        Player.Call("InviteFriendsDlg.BtnSendInvitationClicked");
        Assert.Equal(3, Harness.Data.FriendsInvited);
        Assert.Contains("Invitions have been successfully sent!", Player.Show("TopCanvas"));
    }

    [Fact]
    public void CloudSaveIsOfferedByTheLevelsAndTheLinkedAccount()
    {
        Harness.StartAtMenu(d => { });
        LogIn();
        // The first login with no cloud save links this device's data. Level 5 and 999 coins are
        // then saved, and the wait lets them reach the server.
        Assert.True(Harness.Data.RecoveredData);
        Harness.Data.Level = 5;
        Harness.Data.Coin = 999;
        UserData.Instance.Save();
        Player.Wait(0.1f);

        // Never-linked data behind the cloud on another device: both sides are offered.
        Harness.StartAtMenu(d => { });
        LogIn();
        Assert.Contains("cloudLevelText \"5\"", Player.Show("RecoverDlg"));
        Assert.Contains("localLevelText \"1\"", Player.Show("RecoverDlg"));
        Player.Call("RecoverDlg.SelectCloud");
        Assert.Equal(5, Harness.Data.Level);
        Assert.Equal(999, Harness.Data.Coin);
        Assert.True(Harness.Data.RecoveredData);

        // Data linked to the account but behind: the cloud alone is offered.
        Fb.LogOutFacebook();
        Harness.Data.Level = 2;
        LogIn();
        Assert.True(Shown("ForceRecoverDlg"));
        Assert.False(Shown("RecoverDlg"));
        Player.Call("ForceRecoverDlg.SelectCloud");
        Assert.Equal(5, Harness.Data.Level);

        // Data ahead of the cloud: no choice, it becomes the cloud save.
        Fb.LogOutFacebook();
        Harness.Data.Level = 8;
        LogIn();
        Assert.Equal("{\"100001\":8}", CloudLevel());
        Assert.True(Harness.Data.RecoveredData);
        Assert.False(Shown("ForceRecoverDlg"));

        // Never-linked data behind the cloud keeps its own progress when the player says so.
        Harness.StartAtMenu(d => { });
        LogIn();
        Player.Call("RecoverDlg.SelectLocal");
        // Choosing local writes level 1 to the cloud and keeps the account linked.
        Assert.Equal("{\"100001\":1}", CloudLevel());
        Assert.Equal(1, Harness.Data.Level);
        Assert.Equal("100001", Harness.Data.FacebookID);
    }

    [Fact]
    public void LogoutFromTheSettingsForgetsTheFacebookData()
    {
        // Opening and closing the friend list first fills the friend items, so the logout can be
        // seen to clear them along with the sorted friends, the messages and the recovered flag.
        // The settings label then changes from LOGOUT to DATA SYNC.
        Harness.StartAtMenu(d => { });
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Player.Call("FriendListDlg.BtnCloseClicked");
        Player.Call("MainSceneUIManager.BtnSettingClicked");
        Assert.Contains("LOGOUT", Player.Show("MainSettingDlg"));
        Player.Call("MainSettingDlg.BtnLoginFacebookClicked");
        Player.Call("LogoutWarningDlg.BtnConfirmClicked");
        Assert.False(Fb.CheckFacebookLogin());
        Assert.Contains("DATA SYNC", Player.Show("MainSettingDlg"));
        Assert.False(Shown("LogoutWarningDlg"));
        Assert.True(Shown("VerticalButtons/Facebook"));
        Assert.Empty(Fb.sortedFriendsData);
        Assert.Empty(Fb.messages);
        Assert.Empty(FriendListDlg.Instance.friendItemList);
        Assert.False(Harness.Data.RecoveredData);
    }
}
