// Stand-in for the Appodeal ads SDK: no real ads. A type is loaded once initialized; show logs the
// ad that would show and calls the listener's shown, finished (rewarded video) and closed at once.
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        private static int loadedTypes;
        private static IInterstitialAdListener interstitial;
        private static IRewardedVideoAdListener rewardedVideo;

        static Appodeal()
        {
            Engine.OnReset += () =>
            {
                loadedTypes = 0;
                interstitial = null;
                rewardedVideo = null;
            };
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            // appKey and hasConsent are ignored here, and onInterstitialLoaded and
            // onRewardedVideoLoaded are never called, unlike the SDK, which loads ads after
            // initialize and reports each load through these callbacks.
            loadedTypes |= adTypes;
            Debug.Log("Appodeal: initialize ad types " + adTypes);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitial = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideo = listener;
        }

        public static bool isLoaded(int adType)
        {
            return adType != 0 && (loadedTypes & adType) == adType;
        }

        public static bool show(int adType)
        {
            string name = adType == INTERSTITIAL ? "INTERSTITIAL" : adType == REWARDED_VIDEO ? "REWARDED_VIDEO" : adType.ToString();
            if (!isLoaded(adType))
            {
                Debug.Log("Appodeal: " + name + " not loaded");
                return false;
            }
            Debug.Log("Appodeal: show " + name);
            if (adType == INTERSTITIAL)
            {
                interstitial?.onInterstitialShown();
                interstitial?.onInterstitialClosed();
            }
            else if (adType == REWARDED_VIDEO)
            {
                rewardedVideo?.onRewardedVideoShown();
                rewardedVideo?.onRewardedVideoFinished(1, "reward");
                rewardedVideo?.onRewardedVideoClosed(true);
            }
            return true;
        }
    }
}
