/*
 * Wraps the ad SDK: Init starts it and subscribes to its rewarded and interstitial callbacks. A
 * show request stores the caller's callback, which sets the screen lock. When the SDK calls back,
 * the stored callback is cleared before it runs, so the lock lifts and the caller runs once.
 * Interstitials also need the location delegate's permission, and a new one is loaded after each
 * closes. Requests that cannot be shown answer at once with a failure.
 */
using System;
using UnityEngine;
using Core.Utils;
namespace Core.Ads
{
    /// <summary>
    /// Banner, interstitial and rewarded video ads through the ad network SDK (IronSource).
    /// </summary>
    public class AdsManager : MonoSingleton<AdsManager>
    {
        public enum VideoResult { Finished, Failed, FailedNoInternet }

        private Func<string, bool> m_canShowInterstitialAtLocation;
        private Action<VideoResult> m_onVideoResult;
        private Action<bool> m_onInterstitialDone;
        private bool m_interstitialShowing;

        private static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;
        /// <summary>While an ad shows, no other ad starts.</summary>
        public bool IsScreenLocked => m_onVideoResult != null || m_interstitialShowing;

        protected override void Init()
        {
            IronSource.Agent.init("skidz");
            IronSourceEvents.onRewardedVideoAdRewardedEvent += OnVideoRewarded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnVideoFailed;
            IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnVideoRewarded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnVideoFailed;
            IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialClosed;
        }

        public void SetBannerPosition(IronSourceBannerPosition position) => IronSource.Agent.loadBanner(position);
        public void SetCanShowIntersitialAtLocationDelegate(Func<string, bool> canShow) => m_canShowInterstitialAtLocation = canShow;
        public void LoadInterstitial() => IronSource.Agent.loadInterstitial();
        /// <summary>
        /// Only logs the current lock state; it changes nothing.
        /// </summary>
        public void LockScreen() => Debug.Log("[Ads] resumed, screen locked: " + IsScreenLocked);
        public bool CanShowUserRequestedAd(string location) => !IsScreenLocked && IronSource.Agent.isRewardedVideoAvailable();

        /// <summary>
        /// Shows an interstitial when the location delegate allows it and one is loaded; onDone(shown)
        /// runs when it closes, or at once with false when none is shown.
        /// </summary>
        public void ShowInterstitial(string location, Action<bool> onDone)
        {
            // With no location delegate set, no interstitial is shown and onDone gets false.
            bool show = !IsScreenLocked && m_canShowInterstitialAtLocation != null
                && m_canShowInterstitialAtLocation(location) && IronSource.Agent.isInterstitialReady();
            Debug.Log("[Ads] interstitial at " + location + (show ? " shown" : " not shown"));
            if (!show)
            {
                onDone?.Invoke(false);
                return;
            }
            m_interstitialShowing = true;
            m_onInterstitialDone = onDone;
            IronSource.Agent.showInterstitial(location);
        }

        public void ShowUserRequestedAd(Action<VideoResult> onResult, string location)
        {
            // Offline is checked first, so with no connection the result is FailedNoInternet even
            // when no video is loaded.
            if (Offline || !CanShowUserRequestedAd(location))
            {
                onResult(Offline ? VideoResult.FailedNoInternet : VideoResult.Failed);
                return;
            }
            // Storing the callback keeps IsScreenLocked true until the SDK reports a reward or a
            // show failure.
            m_onVideoResult = onResult;
            IronSource.Agent.showRewardedVideo(location);
        }

        private void OnVideoRewarded(string placement)
        {
            AdEvents.SendRewardAdShownEvent();
            EndVideo(VideoResult.Finished);
        }

        private void OnVideoFailed(string error) => EndVideo(Offline ? VideoResult.FailedNoInternet : VideoResult.Failed);

        private void EndVideo(VideoResult result)
        {
            // The callback is taken and cleared before it runs. The screen is therefore unlocked
            // during the callback, and a new request made inside it is not wiped afterwards.
            Action<VideoResult> onResult = m_onVideoResult;
            m_onVideoResult = null;
            Debug.Log("[Ads] rewarded video " + result);
            onResult?.Invoke(result);
        }

        private void OnInterstitialClosed()
        {
            // Same order as EndVideo: the state is cleared and the next interstitial requested
            // before onDone runs, so onDone can start another ad.
            Action<bool> onDone = m_onInterstitialDone;
            m_onInterstitialDone = null;
            m_interstitialShowing = false;
            AdEvents.SendInterstitialAdShownEvent();
            LoadInterstitial();
            onDone?.Invoke(true);
        }
    }
}
