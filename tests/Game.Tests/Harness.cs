using System;
using System.IO;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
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
    public static void Start(string saveFolder, float seconds = 3f)
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveFolder);
        Player.Boot();
        Player.Wait(seconds);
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
