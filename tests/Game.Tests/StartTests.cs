/*
 * Starts the game twice on one save folder. The first start opens GameScene on level 1 and writes
 * GameData.dat on quit. The second start opens MainScene and its settings dialog.
 */
using System.IO;
using ElbeLor.Pelnoro.Core;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerGoesStraightToLevelOneAndReturningPlayerToTheMenu()
    {
        string save = Harness.NewSaveFolder();
        Harness.Start(save);
        Assert.Equal("GameScene", Harness.Scene);
        Assert.Equal(1, Harness.Data.CurrentLevel);
        Assert.Contains("W [W]", Player.Show("Pan/CenterPoint"));
        Player.Quit();
        Assert.True(File.Exists(Path.Combine(save, "GameData.dat")));

        // Reusing the same folder makes this a returning player, so the menu shows instead of a
        // level.
        Harness.Start(save);
        Assert.Equal("MainScene", Harness.Scene);
        Assert.Contains("coin \"200\"", Player.Show("MainSceneUI"));
        Player.Call("MainSceneUIManager.BtnSettingClicked");
        Assert.True(Player.Find("MainSettingDlg").activeInHierarchy);
    }
}
