// Stand-in for the MoPub ads SDK (its Android API): an ad service, so requested ads load at once and
// shows are printed. The SDK's callbacks come, as the plug-in's UnitySendMessage brings them, on the
// next frame: a shown interstitial is dismissed, a shown rewarded video reports its reward and closes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition
    {
        BottomCenter
    }
}

public class MoPubAndroid : MoPubBase
{
    // Not readonly, so that a fresh start of the player resets them.
    private static HashSet<string> loadedAds = new HashSet<string>();
    private static HashSet<string> banners = new HashSet<string>();

    public static void InitializeSdk(string adUnitId)
    {
        Console.WriteLine("[MoPub] initialize with " + adUnitId);
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Console.WriteLine("[MoPub] banner plugins for " + string.Join(", ", adUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Console.WriteLine("[MoPub] interstitial plugins for " + string.Join(", ", adUnitIds));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Console.WriteLine("[MoPub] rewarded video plugins for " + string.Join(", ", adUnitIds));
    }

    /// <summary>Shows a banner at once; its load is reported on the next frame.</summary>
    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        banners.Add(adUnitId);
        Console.WriteLine("[MoPub] banner " + adUnitId + " shown at " + position);
        MoPubManager.EmitAdLoaded(adUnitId, 50f);
    }

    public static void DestroyBanner(string adUnitId)
    {
        if (banners.Remove(adUnitId))
        {
            Console.WriteLine("[MoPub] banner " + adUnitId + " removed");
        }
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        loadedAds.Add(adUnitId);
        Console.WriteLine("[MoPub] interstitial " + adUnitId + " loaded");
    }

    /// <summary>Shows a loaded interstitial, which is used up; it is dismissed on the next frame.</summary>
    public static void ShowInterstitialAd(string adUnitId)
    {
        if (Show("interstitial", adUnitId))
        {
            MoPubManager.EmitInterstitialDismissed(adUnitId);
        }
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        loadedAds.Add(adUnitId);
        Console.WriteLine("[MoPub] rewarded video " + adUnitId + " loaded");
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loadedAds.Contains(adUnitId);
    }

    /// <summary>Plays a loaded rewarded video, which is used up; on the next frame it rewards and closes.</summary>
    public static void ShowRewardedVideo(string adUnitId)
    {
        if (Show("rewarded video", adUnitId))
        {
            MoPubManager.EmitRewardedVideoWatched(adUnitId);
        }
    }

    /// <summary>Uses up the loaded ad and prints its show; false when none was loaded.</summary>
    private static bool Show(string kind, string adUnitId)
    {
        bool loaded = loadedAds.Remove(adUnitId);
        Console.WriteLine("[MoPub] " + kind + " " + adUnitId + (loaded ? " shown" : " not loaded"));
        return loaded;
    }
}

/// <summary>
/// The SDK's callback receiver: raises its static events on the frame after the ad call, from a
/// hidden object kept across scenes.
/// </summary>
public class MoPubManager : MonoBehaviour
{
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    private static GameObject receiver;
    private static Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

    internal static void EmitAdLoaded(string adUnitId, float height)
    {
        Emit(() => OnAdLoadedEvent?.Invoke(adUnitId, height));
    }

    internal static void EmitInterstitialDismissed(string adUnitId)
    {
        Emit(() => OnInterstitialDismissedEvent?.Invoke(adUnitId));
    }

    /// <summary>The video played to its end: the ad unit's reward, then the close.</summary>
    internal static void EmitRewardedVideoWatched(string adUnitId)
    {
        Emit(() =>
        {
            Console.WriteLine("[MoPub] rewarded video " + adUnitId + " rewarded and closed");
            OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
            OnRewardedVideoClosedEvent?.Invoke(adUnitId);
        });
    }

    private static void Emit(Action callback)
    {
        if (receiver == null)
        {
            receiver = new GameObject("MoPubManager");
            DontDestroyOnLoad(receiver);
            receiver.AddComponent<MoPubManager>();
        }
        pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, callback));
    }

    void Update()
    {
        while (pending.Count > 0 && pending.Peek().Key < Time.frameCount)
        {
            pending.Dequeue().Value();
        }
    }
}
