// Stands in for the IronSource ad network SDK: only the calls AdsManager makes. No network: ads are
// available while the device is online, and a shown ad closes, watched, half a second later.
using System;
using System.Collections;
using UnityEngine;

public enum IronSourceBannerPosition { TOP, BOTTOM }

public class IronSource
{
    private static IronSource s_agent;
    private bool m_interstitialLoaded;

    public static IronSource Agent => s_agent ?? (s_agent = new IronSource());
    internal static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

    /// <summary>
    /// Here init and loadBanner only log; the IronSource SDK initialises with the app key and loads
    /// a banner at that position.
    /// </summary>
    public void init(string appKey) => Debug.Log("[IronSource] init " + appKey);
    public void loadBanner(IronSourceBannerPosition position) => Debug.Log("[IronSource] banner at " + position);
    /// <summary>
    /// Loads at once here; the SDK loads over the network and reports readiness later.
    /// </summary>
    public void loadInterstitial() => m_interstitialLoaded = Online;
    public bool isInterstitialReady() => m_interstitialLoaded && Online;
    public bool isRewardedVideoAvailable() => Online;
    public void showRewardedVideo(string placement) => IronSourceEvents.Show(true, placement);

    public void showInterstitial(string placement)
    {
        m_interstitialLoaded = false;
        IronSourceEvents.Show(false, placement);
    }
}

public class IronSourceEvents : MonoBehaviour
{
    public static event Action<string> onRewardedVideoAdRewardedEvent;
    public static event Action<string> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;

    private static IronSourceEvents s_host;

    internal static void Show(bool rewarded, string placement)
    {
        if (s_host == null)
        {
            GameObject go = new GameObject("IronSourceEvents");
            DontDestroyOnLoad(go);
            s_host = go.AddComponent<IronSourceEvents>();
        }
        s_host.StartCoroutine(s_host.Play(rewarded, placement));
    }

    private IEnumerator Play(bool rewarded, string placement)
    {
        Debug.Log("[IronSource] showing " + (rewarded ? "rewarded video" : "interstitial") + " at " + placement);
        yield return new WaitForSecondsRealtime(0.5f);
        if (!rewarded) onInterstitialAdClosedEvent?.Invoke();
        else if (IronSource.Online) onRewardedVideoAdRewardedEvent?.Invoke(placement);
        else onRewardedVideoAdShowFailedEvent?.Invoke("no internet");
    }
}
