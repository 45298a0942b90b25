namespace ElbeLor.GameEngine.Libs.Log
{
    /// <summary>
    /// Tags that group the game's debug output.
    /// </summary>
    public static class LogTags
    {
        public const string GENERAL = "GENERAL";
    }

    public static class LogManager
    {
        public static void Debug(string tag, string message)
        {
            UnityEngine.Debug.Log("[" + tag + "] " + message);
        }
    }
}
