/// <summary>
/// The installed game version and the app's contact details.
/// </summary>
public static class GeneralConfig
{
    public const int Version = 12;
    public const string ContactUsEmail = "support@example.com";
    public const string PackageName = "com.example.wordgame";
}
