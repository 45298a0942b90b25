using System;
using System.IO;
using ElbeLor.Pelnoro.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the example's player on a save folder of its own, as a user would.
/// </summary>
public static class Harness
{
    static Harness()
    {
        Environment.SetEnvironmentVariable("GAME_QUIET", "1");
        // No game server unless a test starts one: requests fail at once.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
    }

    public static string NewSaveFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the program on the folder and lets it reach its first screen.</summary>
    public static void Start(string saveFolder)
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveFolder);
        Player.Boot();
        Player.Wait(3);
    }

    /// <summary>
    /// A returning player on the menu: a first start, the save arranged as an earlier session left
    /// it, then a restart. Gives the save folder.
    /// </summary>
    public static string StartAtMenu(Action<UserDataStruct> arrange)
    {
        string save = NewSaveFolder();
        Start(save);
        arrange(Data);
        UserData.Instance.Save();
        Start(save);
        return save;
    }

    /// <summary>Swipes every answer of the level on the board, then lets the win dialog come up.</summary>
    public static void Solve()
    {
        foreach (string word in GameLogic.Instance.LevelData.Answers)
        {
            Player.Swipe(word);
            Player.Wait(1);
        }
        Player.Wait(3);
    }

    public static UserDataStruct Data
    {
        get { return UserData.Instance.GetService(); }
    }

    public static string Scene
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}
