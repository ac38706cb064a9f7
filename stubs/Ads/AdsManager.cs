// Stand-in for the ad network SDK: a rewarded ad "plays" at once and reports Finished when ads are
// available; with no internet (a setting) it reports FailedNoInternet. Banners and interstitials
// only keep their configuration and log it. Ads are enabled unless the no-ads product is owned.
using System;
using Core.Debugging;
using Core.Events;
using Core.Utils;
using Evrario.Market;

namespace Core.Ads
{
    public class AdsManager : MonoSingleton<AdsManager>
    {
        public enum VideoResult { Finished, Skipped, Failed, FailedNoInternet, NotReady }

        public enum BannerPosition { TOP, BOTTOM }

        /// <summary>
        /// Setting: the device has no connection. Starts from TENS_NO_INTERNET=1; change it with
        /// SetInternet so that availability listeners hear of it.
        /// </summary>
        public static bool s_noInternet = Environment.GetEnvironmentVariable("TENS_NO_INTERNET") == "1";

        private static bool s_rewardAdAvailable = true;

        private bool m_bannersEnabled;
        private BannerPosition m_bannerPosition = BannerPosition.BOTTOM;
        private bool m_interstitialLoaded;
        private Func<string, bool> m_canShowInterstitialAtLocation;
        private bool m_screenLocked;
        private bool m_hasFreeAdTime;

        /// <summary>
        /// Setting: whether the network has a rewarded ad to give.
        /// </summary>
        public static void SetRewardAdAvailable(bool available)
        {
            ChangeSetting(() => s_rewardAdAvailable = available);
        }

        /// <summary>
        /// Setting: whether the device is connected.
        /// </summary>
        public static void SetInternet(bool connected)
        {
            ChangeSetting(() => s_noInternet = !connected);
        }

        private static bool IsRewardAdReady()
        {
            return s_rewardAdAvailable && !s_noInternet;
        }

        private static void ChangeSetting(Action change)
        {
            bool before = IsRewardAdReady();
            change();
            bool after = IsRewardAdReady();
            Log("Rewarded ads " + (s_rewardAdAvailable ? "in stock" : "out of stock") + ", internet " + (s_noInternet ? "off" : "on"));
            if (before != after)
            {
                AdEvents.SendRewardAdAvailabilityEvent(after);
            }
        }

        public bool CanShowUserRequestedAd(string location)
        {
            return IsRewardAdReady();
        }

        public void ShowUserRequestedAd(Action<VideoResult> callback, string location)
        {
            VideoResult result;
            if (s_noInternet)
            {
                result = VideoResult.FailedNoInternet;
            }
            else if (!s_rewardAdAvailable)
            {
                result = VideoResult.NotReady;
            }
            else
            {
                result = VideoResult.Finished;
            }
            Log("Rewarded ad at " + location + ": " + result);
            if (callback != null)
            {
                callback(result);
            }
        }

        public void EnableBannerAds(bool enable)
        {
            m_bannersEnabled = enable;
            Log("Banner ads " + (m_bannersEnabled ? "on" : "off") + " at " + m_bannerPosition);
        }

        public void SetBannerPosition(BannerPosition position)
        {
            m_bannerPosition = position;
            Log("Banner position " + m_bannerPosition);
        }

        public void LoadInterstitial()
        {
            m_interstitialLoaded = true;
            Log("Interstitial loaded: " + m_interstitialLoaded);
        }

        public void SetCanShowIntersitialAtLocationDelegate(Func<string, bool> canShow)
        {
            m_canShowInterstitialAtLocation = canShow;
            Log("Interstitial location check " + (m_canShowInterstitialAtLocation != null ? "set" : "cleared"));
        }

        /// <summary>
        /// Coming back to the app: the screen is locked while the network may show its ad.
        /// </summary>
        public void LockScreen()
        {
            m_screenLocked = true;
            Log("Screen locked: " + m_screenLocked);
        }

        /// <summary>
        /// Ads are off once the registered products say the no-ads product is owned.
        /// </summary>
        public bool GetAdsEnabled()
        {
            Products products = ProductManager.Instance.GetRegisteredProducts();
            return products == null || !products.HasPurchasedNoAds();
        }

        public bool DoesUserHaveFreeAdTime()
        {
            return m_hasFreeAdTime;
        }

        public void SetFreeAdTime(bool hasFreeAdTime)
        {
            m_hasFreeAdTime = hasFreeAdTime;
            Log("Free ad time: " + m_hasFreeAdTime);
        }

        private static void Log(string text)
        {
            Debugger.Log(text, Debugger.Severity.MESSAGE, (int)Debugger.Feature.ADS);
        }
    }
}
