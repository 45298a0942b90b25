/*
 * Wraps the MoPub Android plugin for banner, interstitial and rewarded video ads, using element
 * zero of each ad-unit array in every call. Awake publishes the component as the static Instance.
 * Start initializes the SDK and loads plugins for all three arrays. The public methods then
 * request, show or destroy ads. The bannerRequested flag keeps the banner from being created more
 * than once.
 */
using UnityEngine;

public class MopubManager : MonoBehaviour {
    #region variables

    /// <summary>
    /// Set when the banner is created and not cleared by DestroyBanner, so RequestBanner does
    /// nothing after a destroy.
    /// </summary>
    private bool bannerRequested = false;
    private static MopubManager instance;
    private readonly string[] _bannerAdUnits = {"YOUR_BANNER_AD_UNIT_ID"};
    private readonly string[] _interstitialAdUnits = {"YOUR_INTERSTITIAL_AD_UNIT_ID"};
    private readonly string[] _rewardedVideoAdUnits = {"YOUR_REWARDED_VIDEO_AD_UNIT_ID"};
    /// <summary>
    /// Stays null until Awake runs; a later instance overwrites it.
    /// </summary>
    public static MopubManager Instance => instance;

    #endregion variables

    #region MonoBehaviour Lifecycle

    private void Awake() {
        instance = this;
    }

    private void Start() {
        // The SDK is initialized with the first banner unit, and plugins are then loaded for every
        // unit in each array.
        MoPubAndroid.InitializeSdk(_bannerAdUnits[0]);
        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);
    }

    #endregion MonoBehaviour Lifecycle

    #region GUI

    /// <summary>
    /// Banner depends on ElbeLorAdManager; interstitial and rewarded video are always requested.
    /// </summary>
    public void PreloadAds() {
        Debug.Log ("PreloadAds");
        if (ElbeLorAdManager.Instance.IsShowBanner()){
            RequestBanner();
        }
        MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0], string.Empty, string.Empty);
        MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0]);
    }

    public void RequestBanner() {
        if (!bannerRequested) {
            Debug.Log ("CreateBanner");
            bannerRequested = true;
            // Places the banner at the bottom center of the screen.
            MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
        }
    }

    public void RequestInterstitialAd() {
        MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0], string.Empty,
            string.Empty);
    }

    public void RequestRewardedVideoAd() {
        Debug.Log ("RequestRewardedVideoAd ");
        MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0]);
        Debug.Log ("RequestRewardedVideoAd finish");
    }

    public void DestroyBanner() {
        MoPubAndroid.DestroyBanner(_bannerAdUnits[0]);
    }

    public void ShowInterstitial() {
        MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
    }

    public bool IsRewardedVideoLoaded() {
        if (MoPubAndroid.HasRewardedVideo(_rewardedVideoAdUnits[0])) {
            return true;
        }

        return false;
    }

    public void ShowRewardedVidoe() {
        // Resets the shared flag before the rewarded video takes over the screen.
        GlobalVariables.ResumeFromDesktop = false;
        MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0]);
    }
    #endregion
}
