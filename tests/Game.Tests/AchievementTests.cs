/*
 * Drives the game through Harness and Player from a prepared save, then checks the saved data, the
 * scene tree and the audio sources left behind by the achievement dialog, the settings dialogs and
 * the pause, resume and quit commands. Each test arranges its save in a lambda passed to
 * StartAtMenu. Several tests quit and restart from the save path that StartAtMenu returns, which
 * shows that a change was written to disk and not only held in memory. The two helpers read live
 * objects, so they only make sense after a start.
 */
using System.Linq;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements, the sound and music switches, the reminders, and pause, resume and quit.
/// </summary>
public class AchievementTests
{
    /// <summary>
    /// Every AudioSource on the audio manager's object, in the order GetComponents returns them;
    /// the music test expects the background track on index 1, so that order matters.
    /// </summary>
    private static AudioSource[] Sources()
    {
        return AudioManager.Instance.GetComponents<AudioSource>();
    }

    /// <summary>
    /// The red dot counts as shown only when Player.Find resolves the child under the achievement
    /// button.
    /// </summary>
    private static bool RedDot()
    {
        return Player.Find("MainSceneUI/btnAchievement/RedPoint") != null;
    }

    [Fact]
    public void PlayingRaisesTheCounters()
    {
        // Level 6 with tutorial progress 7 lets Play open a puzzle directly. All four counts end
        // at exactly 1 after two swipes and one hint, so one swipe must count as an answer that is
        // also the coin word and the other as an extra word.
        Harness.StartAtMenu(d => { d.Level = 6; d.CurrentLevel = 6; d.TutorialProgress = 7; });
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        Player.Swipe("PIT");
        Player.Swipe("SIT");
        Player.Call("GameSceneUIManager.HintBtnClicked");
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Harness.Data.WordsFound, Harness.Data.CoinWordsFound, Harness.Data.ExtraWordsFound, Harness.Data.HintUsed });
    }

    [Fact]
    public void DialogListsSortedTiersAndAClaimPaysAndMovesTheChainOn()
    {
        // Rows are named by achievement id: 201 is complete at one hint and 301 stands at 5 of 10
        // words. The red dot is already expected at the menu, before the dialog opens.
        string save = Harness.StartAtMenu(d => { d.HintUsed = 1; d.WordsFound = 5; });
        Assert.True(RedDot());
        Player.Call("MainSceneUIManager.BtnAchievementClicked");
        Transform area = Player.Find("AchievementDlg/slideArea").transform;
        Assert.Equal(new[] { "201", "301" }, area.Cast<Transform>().Take(2).Select(t => t.name));
        Assert.Contains("\"5/10\"", Player.Show("AchievementDlg/slideArea/301"));

        // Claiming 201 pays its reward, bringing coins to 210. It also refills the row with the
        // next tier, "Use 5 hints" at 1/5, and clears the red dot because no row is claimable any
        // more.
        Player.Tap("AchievementDlg/slideArea/201/Body/Reward");
        Player.Wait(3);
        Assert.Equal(210, Harness.Data.Coin);
        Assert.Contains("\"Use 5 hints\"", Player.Show("AchievementDlg/slideArea"));
        Assert.Contains("\"1/5\"", Player.Show("AchievementDlg/slideArea"));
        Assert.False(RedDot());
        Assert.Equal("MainScene", Harness.Scene);

        // The restart shows that the claim was saved: 201 is finished, 202 is the chain's current
        // entry, and the coins are not paid twice.
        Player.Quit();
        Harness.Start(save);
        Assert.Equal(new[] { "201" }, Harness.Data.FinishedAchievements);
        Assert.True(AchievementManager.Instance.CurrentAchievementInfos.ContainsKey("202"));
        Assert.Equal(210, Harness.Data.Coin);
    }

    [Fact]
    public void ReachedNextTierRefillsTheRowAndTheLastTierEndsTheChain()
    {
        // Five invites complete both tiers of chain 8 at once, so the red dot stays on after 801
        // is claimed and 802 takes its row.
        Harness.StartAtMenu(d => d.FriendsInvited = 5);
        Assert.True(RedDot());
        Player.Call("MainSceneUIManager.BtnAchievementClicked");
        Player.Tap("AchievementDlg/slideArea/801/Body/Reward");
        Player.Wait(2);
        Assert.Contains("\"Host\"", Player.Show("AchievementDlg/slideArea/802"));
        Assert.True(RedDot());

        Player.Tap("AchievementDlg/slideArea/802/Body/Reward");
        Player.Wait(2);
        // Claiming the last tier collapses the row to zero height instead of refilling it and
        // leaves no current entry of type 8. The two rewards together bring coins to 240.
        Assert.Equal(0f, Player.Find("AchievementDlg/slideArea/802").GetComponent<RectTransform>().sizeDelta.y);
        Assert.DoesNotContain(AchievementManager.Instance.CurrentAchievementInfos.Values, i => i["TYPE"] == "8");
        Assert.False(RedDot());
        Assert.Equal(240, Harness.Data.Coin);
    }

    [Fact]
    public void OlderCountsAreCarriedOverOnce()
    {
        // The save is marked as not yet carried over and holds an old count of 3 under key "2".
        // Start-up must copy that count into HintUsed and set the flag, and the restart shows the
        // count stays at 3 instead of being added a second time.
        string save = Harness.StartAtMenu(d => { d.GetUpdatedUsersAchievement = false; d.AchievementData["2"] = 3; });
        Assert.Equal(3, Harness.Data.HintUsed);
        Assert.True(Harness.Data.GetUpdatedUsersAchievement);
        Player.Quit();
        Harness.Start(save);
        Assert.Equal(3, Harness.Data.HintUsed);
    }

    [Fact]
    public void SoundAndMusicSwitchesOfBothDialogsSurviveARestart()
    {
        // Both switches are turned off from the menu's dialog, which must mute every source and
        // swap the sound button's sprite. After a restart the game scene's dialog must still show
        // music off. Turning both on there must then survive a second restart, with no source
        // muted and the background track playing.
        string save = Harness.StartAtMenu(d => { });
        Player.Call("MainSceneUIManager.BtnSettingClicked");
        Player.Call("MainSettingDlg.BtnSoundClicked");
        Player.Call("MainSettingDlg.BtnMusicClicked");
        Assert.True(Sources().All(s => s.mute));
        Assert.Contains("[button_sound_off]", Player.Show("MainSettingDlg/soundBtn"));
        Player.Quit();

        Harness.Start(save);
        Assert.False(Harness.Data.SoundEnabled || Harness.Data.MusicEnabled);
        Assert.True(Sources().All(s => s.mute));
        Player.Call("MainSceneUIManager.PlayBtnClicked");
        Player.Wait(3);
        Player.Call("GameSceneUIManager.SettingBtnClicked");
        Assert.Contains("[button_music_off]", Player.Show("GameSettingDlg/musicBtn"));
        Player.Call("GameSettingDlg.BtnSoundClicked");
        Player.Call("GameSettingDlg.BtnMusicClicked");
        Assert.Contains("[button_sound_on]", Player.Show("GameSettingDlg/soundBtn"));
        Player.Quit();

        Harness.Start(save);
        Assert.True(Harness.Data.SoundEnabled && Harness.Data.MusicEnabled);
        Assert.DoesNotContain(Sources(), s => s.mute);
        Assert.Equal("background", Sources()[1].lastPlayed);
    }

    [Fact]
    public void NotificationSwitchClearsOrSchedulesTheReminders()
    {
        // With notifications off, a pause schedules nothing. Turning them on again schedules
        // reminder 20001 at once, without a pause, and the restart shows that the enabled flag was
        // saved.
        string save = Harness.StartAtMenu(d => { });
        Player.Call("MainSceneUIManager.BtnSettingClicked");
        Player.Call("MainSettingDlg.BtnNotificationClicked");
        Assert.False(Harness.Data.NotificationEnabled);
        Player.Execute("pause");
        Assert.Empty(NotificationHelper.Scheduled);
        Player.Execute("resume");

        Player.Call("MainSettingDlg.BtnNotificationClicked");
        Assert.Contains(NotificationHelper.Scheduled, n => n.id == 20001);
        Harness.Start(save);
        Assert.True(Harness.Data.NotificationEnabled);
    }

    [Fact]
    public void PauseSavesAndSchedulesResumeClearsQuitSaves()
    {
        // LastQuitTime starts at 0 so the test can see pause stamp it. Pause also schedules
        // reminder 10002, and resume clears every scheduled reminder. The coin values set just
        // before the pause and before the quit each come back after a restart, showing that both
        // save.
        string save = Harness.StartAtMenu(d => d.LastQuitTime = 0);
        Harness.Data.Coin = 321;
        Player.Execute("pause");
        Assert.NotEqual(0, Harness.Data.LastQuitTime);
        Assert.Contains(NotificationHelper.Scheduled, n => n.id == 10002);
        Player.Execute("resume");
        Assert.Empty(NotificationHelper.Scheduled);

        Harness.Start(save);
        Assert.Equal(321, Harness.Data.Coin);
        Harness.Data.Coin = 123;
        Player.Quit();
        Harness.Start(save);
        Assert.Equal(123, Harness.Data.Coin);
    }
}
