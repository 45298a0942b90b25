// Settings of the game server stand-in, read from server.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// The port, the version check's answer (version#force#text) and the levels of players known
/// before any save, keyed by Facebook id (the test user's friends).
/// </summary>
public class ServerSettings
{
    public int Port { get; set; }

    public int Version { get; set; }

    public int Force { get; set; }

    public string Text { get; set; }

    public Dictionary<string, int> Levels { get; set; } = new Dictionary<string, int>();

    public static ServerSettings Load()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "server.json");
        return JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
