using ElbeLor.Pelnoro.Core;
using UnityEngine;

/// <summary>
/// The game's ad rules over MopubManager: a banner and interstitials unless ads were removed, and
/// the reward of a watched video by GlobalVariables.RewardVideoType (0 coins, 1 another spin, 2 the
/// chapter-win bonus).
/// </summary>
public class ElbeLorAdManager : MonoBehaviour
{
    private static ElbeLorAdManager instance;
    public static ElbeLorAdManager Instance { get { return instance; } }

    /// <summary>
    /// True once a banner is shown; false again when the no-ads item removes it.
    /// </summary>
    public bool bannerActive;

    /// <summary>
    /// Only hooks the SDK's callbacks: UserData is not loaded yet (InitGame.Awake runs after this).
    /// </summary>
    void Awake()
    {
        instance = this;
        MoPubManager.OnAdLoadedEvent += OnBannerLoaded;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
    }

    void Start()
    {
        MopubManager.Instance.PreloadAds();
    }

    public bool IsShowBanner()
    {
        return !UserData.Instance.GetService().RemoveAdPurchased;
    }

    public bool IsRewardVideoLoaded()
    {
        return MopubManager.Instance.IsRewardedVideoLoaded();
    }

    /// <summary>
    /// Shows an interstitial at the named placement ("GameStart", "GameWin"), none once ads are removed.
    /// </summary>
    public void ShowInterstitial(string placement)
    {
        if (UserData.Instance.GetService().RemoveAdPurchased)
        {
            return;
        }
        Debug.Log("show interstitial at " + placement);
        MopubManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Callers set GlobalVariables.RewardVideoType first; the reward follows when the video closes.
    /// </summary>
    public void ShowRewardVideo()
    {
        MopubManager.Instance.ShowRewardedVidoe();
    }

    /// <summary>
    /// Takes the banner away once the no-ads item is bought.
    /// </summary>
    public void HideBanner()
    {
        MopubManager.Instance.DestroyBanner();
        bannerActive = false;
    }

    void OnBannerLoaded(string adUnitId, float height)
    {
        bannerActive = true;
    }

    void OnInterstitialDismissed(string adUnitId)
    {
        MopubManager.Instance.RequestInterstitialAd();
    }

    void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        Debug.Log("reward video watched, type " + GlobalVariables.RewardVideoType);
        switch (GlobalVariables.RewardVideoType)
        {
            case 0:
                // The dialog rolls the amount; its OK flies the coins in.
                DialogManager.Instance.ShowDialog("RewardVideoCoinDlg");
                break;
            case 1:
                UserData.Instance.GetService().RewardSpinUsed = true;
                UserData.Instance.GetService().Spinned = false;
                UserData.Instance.Save();
                // DailySpinDlg rebuilds itself 0.2 s after starting the video
                // (Functions.RecreateDailySpinDlg). The reward comes at least a frame after that
                // start, so this opens the rebuilt dialog.
                Timer.Schedule(this, 0.2f, () => DialogManager.Instance.ShowDialog("DailySpinDlg"));
                break;
            case 2:
                EventManager.Instance.TriggerEvent(Constants.WatchVideoSuccess);
                break;
        }
    }

    void OnRewardedVideoClosed(string adUnitId)
    {
        MopubManager.Instance.RequestRewardedVideoAd();
    }
}
