using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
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
    private readonly string serverBefore = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
    private readonly string server;

    /// <summary>Harness sets its closed-port default first, so the tests' address is not overwritten.</summary>
    static FacebookTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(Harness).TypeHandle);
    }

    public FacebookTests()
    {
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
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverBefore);
    }

    /// <summary>A returning player at the given level, on the menu.</summary>
    private static string StartInMenu(int level = 1)
    {
        string save = Harness.NewSaveFolder();
        Harness.Start(save);
        Harness.Data.Level = level;
        Player.Quit();
        Harness.Start(save);
        return save;
    }

    /// <summary>Runs frames until the server's answers have arrived and the condition holds.</summary>
    private static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            Thread.Sleep(10);
            Player.Wait(0.05f);
        }
        Assert.True(done());
    }

    private static FacebookUtilities Fb
    {
        get { return FacebookUtilities.Instance; }
    }

    private static void LogIn()
    {
        Player.Call("MainSceneUIManager.BtnFacebookClicked");
        Until(() => Fb.sortedFriendsData.Count > 0 && Fb.messages.Count > 0);
    }

    private static bool Shown(string path)
    {
        return Player.Find(path) != null;
    }

    private string CloudLevel()
    {
        return new HttpClient().GetStringAsync(server + "/levels?ids=100001").Result;
    }

    [Fact]
    public void LoginHidesTheButtonAndPaysTheBonusOnce()
    {
        StartInMenu();
        Assert.True(Shown("VerticalButtons/Facebook"));
        LogIn();
        Assert.True(Fb.CheckFacebookLogin());
        Assert.False(Shown("VerticalButtons/Facebook"));
        Until(() => Harness.Data.FacebookID == "100001");
        Assert.True(Shown("LoginNoticeDlg/firstTimeLoginBonus"));
        int coins = Harness.Data.Coin;
        Player.Call("LoginNoticeDlg.BtnConfirm");
        Player.Wait(5);
        Assert.Equal(coins + GameConfig.Prices[GameConfig.FacebookLoginReward], Harness.Data.Coin);
        Assert.False(Shown("LoginNoticeDlg"));

        LogIn();
        Assert.True(Shown("LoginNoticeDlg"));
        Assert.False(Shown("LoginNoticeDlg/firstTimeLoginBonus"));
        Player.Call("LoginNoticeDlg.BtnConfirm");
        Player.Wait(5);
        Assert.Equal(coins + GameConfig.Prices[GameConfig.FacebookLoginReward], Harness.Data.Coin);
        Assert.False(Shown("LoginNoticeDlg"));
    }

    [Fact]
    public void FriendListRanksFriendsAndSendsGifts()
    {
        StartInMenu();
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Transform rows = Player.Find("FriendListDlg/slideArea").transform;
        Assert.Equal(new[] { "100004", "100002", "100003", "100005", "100001" }, rows.Cast<Transform>().Select(r => r.name));
        Assert.Contains("Level  23", Player.Show("FriendListDlg/slideArea/100004"));

        Player.Tap("FriendListDlg/slideArea/100002/SendGift");
        Assert.False(rows.Find("100002/SendGift").GetComponent<UnityEngine.UI.Button>().interactable);
        Player.Call("FriendListDlg.BtnSendToAllFrndsClicked");
        Assert.DoesNotContain("SendGift (button)", Player.Show("FriendListDlg"));
        Assert.Equal(new[] { "100002", "100003", "100004", "100005", "100006" }, Harness.Data.SentFriends.OrderBy(id => id));
        Assert.Equal(5, Harness.Data.GiftsSent);
        Assert.Equal(5, FB.SentRequests.Count(r => r.Value == "gift"));
    }

    [Fact]
    public void RankingPlacesThePlayerByLevelAndFriendsWithoutALevelLast()
    {
        StartInMenu(10);
        LogIn();
        Assert.Equal(new[] { "100004", "100002", "100001", "100003", "100005", "100006" }, Fb.sortedFriendsData.Select(r => r.Key));
        Assert.Equal("10", Fb.sortedFriendsData[2].Value["level"]);
        Assert.Equal(string.Empty, Fb.sortedFriendsData[5].Value["level"]);
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Assert.False(Shown("FriendListDlg/slideArea/100006"));
        Assert.Contains("RankText \"4\"", Player.Show("FriendListDlg/slideArea/100003"));
    }

    [Fact]
    public void GiftsGoOncePerDayToEachFriend()
    {
        string save = StartInMenu();
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Player.Tap("FriendListDlg/slideArea/100002/SendGift");
        Player.Call("FriendListDlg.BtnSendToAllFrndsClicked");
        Player.Call("FriendListDlg.BtnSendToAllFrndsClicked");
        Assert.Equal(new[] { "100002", "100003", "100004", "100005", "100006" }, FB.SentRequests.Select(r => r.Key).OrderBy(id => id));
        Assert.Equal(5, Harness.Data.GiftsSent);

        Harness.Start(save);
        Assert.Equal(5, Harness.Data.SentFriends.Count);
        Harness.Data.LastLoginTime = DateTime.Today.AddDays(-1).Ticks;
        UserData.Instance.Save();
        Harness.Start(save);
        Assert.Empty(Harness.Data.SentFriends);
        Until(() => Fb.sortedFriendsData.Count > 0);
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Assert.True(Player.Find("FriendListDlg/slideArea/100002/SendGift").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void InboxCollectsGiftsOneByOneAndAll()
    {
        StartInMenu();
        LogIn();
        Assert.Contains("MessageNum \"3\"", Player.Show("btnInbox"));
        int coins = Harness.Data.Coin, gift = GameConfig.Prices[GameConfig.SendGiftReward];
        Player.Call("MainSceneUIManager.BtnInboxClicked");
        Player.Tap("InboxDlg/slideArea/300002/Collect");
        Assert.Equal(coins + gift, Harness.Data.Coin);
        Assert.False(Shown("InboxDlg/slideArea/300002"));
        Assert.Contains("MessageNum \"2\"", Player.Show("btnInbox"));

        Player.Call("InboxDlg.BtnCollectAllClicked");
        Player.Wait(3);
        Assert.Equal(coins + 3 * gift, Harness.Data.Coin);
        Assert.Empty(Fb.messages);
        Assert.Empty(Player.Find("InboxDlg/slideArea").transform.Cast<Transform>());
        Assert.True(Shown("InboxDlg/noMsgInfo"));
        Assert.False(Shown("btnInbox/RedPoint"));
    }

    [Fact]
    public void InviteSendsToTheSelectedFriends()
    {
        StartInMenu();
        LogIn();
        Player.Call("MainSceneUIManager.BtnFriendsClicked");
        Player.Call("FriendListDlg.BtnInviteFriendsClicked");
        Assert.Contains("invite-200003 (on)", Player.Show("InviteFriendsDlg"));
        Player.Tap("InviteFriendsDlg/selectAll");
        Player.Call("InviteFriendsDlg.ToggleAll");
        Assert.Contains("invite-200003 (off)", Player.Show("InviteFriendsDlg"));
        Player.Tap("InviteFriendsDlg/selectAll");
        Player.Call("InviteFriendsDlg.ToggleAll");
        Player.Call("InviteFriendsDlg.BtnSendInvitationClicked");
        Assert.Equal(new[] { "invite-200001", "invite-200002", "invite-200003" }, FB.SentRequests.Where(r => r.Value == "invite").Select(r => r.Key).OrderBy(id => id));
        Assert.Equal(3, Harness.Data.FriendsInvited);
        Assert.Contains("Invitions have been successfully sent!", Player.Show("TopCanvas"));
    }

    [Fact]
    public void CloudProgressIsOfferedToAnotherDeviceAndRestored()
    {
        StartInMenu();
        LogIn();
        Until(() => Harness.Data.RecoveredData);
        Harness.Data.Level = 5;
        Harness.Data.Coin = 999;
        UserData.Instance.Save();
        Until(() => CloudLevel() == "{\"100001\":5}");

        StartInMenu();
        LogIn();
        Until(() => Shown("RecoverDlg"));
        Assert.Contains("cloudLevelText \"5\"", Player.Show("RecoverDlg"));
        Assert.Contains("localLevelText \"1\"", Player.Show("RecoverDlg"));
        Player.Call("RecoverDlg.SelectCloud");
        Assert.Equal(5, Harness.Data.Level);
        Assert.Equal(999, Harness.Data.Coin);
        Assert.True(Harness.Data.RecoveredData);
    }

    [Fact]
    public void RecoverChoiceFollowsTheLevelsAndTheLinkedAccount()
    {
        StartInMenu();
        LogIn();
        Until(() => Harness.Data.RecoveredData);
        Harness.Data.Level = 5;
        UserData.Instance.Save();
        Until(() => CloudLevel() == "{\"100001\":5}");

        // Data linked to the account but behind: the cloud alone is offered.
        Fb.LogOutFacebook();
        Harness.Data.Level = 2;
        LogIn();
        Until(() => Shown("ForceRecoverDlg"));
        Assert.False(Shown("RecoverDlg"));
        Player.Call("ForceRecoverDlg.SelectCloud");
        Assert.Equal(5, Harness.Data.Level);

        // Data ahead of the cloud: no choice, it becomes the cloud save.
        Fb.LogOutFacebook();
        Harness.Data.Level = 8;
        LogIn();
        Until(() => CloudLevel() == "{\"100001\":8}");
        Assert.True(Harness.Data.RecoveredData);
        Assert.False(Shown("ForceRecoverDlg"));

        // Never-linked data behind the cloud keeps its own progress when the player says so.
        StartInMenu();
        LogIn();
        Until(() => Shown("RecoverDlg"));
        Player.Call("RecoverDlg.SelectLocal");
        Until(() => CloudLevel() == "{\"100001\":1}");
        Assert.Equal(1, Harness.Data.Level);
        Assert.Equal("100001", Harness.Data.FacebookID);
    }

    [Fact]
    public void LogoutFromTheSettingsForgetsTheFacebookData()
    {
        StartInMenu();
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
