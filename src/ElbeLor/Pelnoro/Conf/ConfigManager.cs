using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace ElbeLor.Pelnoro.Conf
{
    /// <summary>
    /// Loads the settings the configs take from Resources/Config. The game server's address can be
    /// overridden with the GAME_SERVER_URL environment variable.
    /// </summary>
    public static class ConfigManager
    {
        public static void LoadConfigs()
        {
            Dictionary<string, object> network = Json.Deserialize(Resources.Load<TextAsset>("Config/Network").text) as Dictionary<string, object>;
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            NetworkConfig.ServerURL = string.IsNullOrEmpty(server) ? (string)network["ServerURL"] : server;
        }
    }
}
