/// <summary>
/// Shared names and numbers: event names, tip ids, achievement types and time units.
/// </summary>
public static class Constants
{
    // Event names for EventManager.
    public const string CoinFlyComplete = "CoinFlyComplete";
    public const string ButterflyFlyComplete = "ButterflyFlyComplete";
    public const string UserDataChanged = "UserDataChanged";
    public const string FacebookStatusChanged = "FacebookStatusChanged";
    public const string ShareLinkSuccess = "ShareLinkSuccess";
    public const string ShareLinkFailed = "ShareLinkFailed";
    public const string WatchVideoSuccess = "WatchVideoSuccess";

    // Tip banners shown by TopCanvasManager.ShowTip.
    public const int TipFoundWord = 1;
    public const int TipFoundExtra = 2;
    public const int TipClickOnlyOne = 3;
    public const int TipChapterLocked = 4;
    public const int TipLevelLocked = 5;
    public const int TipFriendsInvited = 6;
    public const int TipInviteMoreFrnds = 7;

    // Achievement types; their ToString() texts key the achievement data, so they must differ.
    public const int TypeLevel = 1;
    public const int TypeHintUsed = 2;
    public const int TypeWordFound = 3;
    public const int TypeExtraWordFound = 4;
    public const int TypeCoinWordFound = 5;
    public const int TypeConsecutiveLogin = 6;
    public const int TypeGiftSent = 7;
    public const int TypeFriendInvited = 8;

    /// <summary>DateTime ticks in one second.</summary>
    public const long TicksToSeconds = 10000000;
    public const int ThreeDaySecs = 3 * 24 * 60 * 60;
    /// <summary>A spin's hint discount lasts an hour.</summary>
    public const int HintDiscountDuration = 60 * 60;
}
