/*
 * Static ad events for other code to listen to; each sender raises its event and does nothing when
 * no listener is attached.
 */
using System;
namespace Core.Ads
{
    public static class AdEvents
    {
        public static event Action RewardAdShown;
        public static event Action InterstitialAdShown;
        public static event Action CrossPromotionAdShown;

        public static void SendRewardAdShownEvent() => RewardAdShown?.Invoke();
        public static void SendInterstitialAdShownEvent() => InterstitialAdShown?.Invoke();
        public static void SendCrossPromotionAdShownEvent() => CrossPromotionAdShown?.Invoke();
    }
}
