/// <summary>
/// The game server's addresses, built from the server setting that ConfigManager loads.
/// </summary>
public static class NetworkConfig
{
    public static string ServerURL;

    public static string GetVersionURL => ServerURL + "/version";

    public static string UploadLevelEnterURL => ServerURL + "/level";

    /// <summary>Stores a player's cloud save: query values id, level and data (the encrypted save in base64).</summary>
    public static string SaveDataURL => ServerURL + "/save";

    /// <summary>Gives back the cloud save of the player in query value id, or an empty text when there is none.</summary>
    public static string LoadDataURL => ServerURL + "/load";

    /// <summary>Records a player's level: query values id and level.</summary>
    public static string SubmitLevelURL => ServerURL + "/submitlevel";

    /// <summary>The known levels of the players in query value ids (comma separated), as a JSON object.</summary>
    public static string FriendsLevelURL => ServerURL + "/levels";
}
