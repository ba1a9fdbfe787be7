// Stand-in for the Appodeal ad service (AppodealAds.Unity.Api and .Common): not the service, a plain
// stand-in that readies the types it is given, tells their listeners and prints what it would show.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int SKIPPABLE_VIDEO = 2;
        public const int BANNER_BOTTOM = 4;
        public const int NON_SKIPPABLE_VIDEO = 8;

        public static bool logging, smartBanners, bannerAnimation, bannerBackground;
        static int ready;

        public static void initialize(string appKey, int adTypes) => ready |= adTypes;

        public static bool show(int adTypes)
        {
            bool isReady = (ready & adTypes) == adTypes;
            Debug.Log((isReady ? "Appodeal shows " : "Appodeal has no ready ") + Name(adTypes));
            return isReady;
        }

        public static void hide(int adTypes) => Debug.Log("Appodeal hides " + Name(adTypes));

        public static void setLogging(bool value) => logging = value;
        public static void setSmartBanners(bool value) => smartBanners = value;
        public static void setBannerAnimation(bool value) => bannerAnimation = value;
        public static void setBannerBackground(bool value) => bannerBackground = value;

        /// <summary>
        /// The loaded callback fires one frame later, and only if the type was initialized before
        /// the listener was set. In this stub, a listener set first never hears of a load, while
        /// the real service reports loads whenever they happen.
        /// </summary>
        public static void setBannerCallbacks(IBannerAdListener listener) => Loaded(BANNER_BOTTOM, listener.onBannerLoaded);
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => Loaded(INTERSTITIAL, listener.onInterstitialLoaded);
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) => Loaded(NON_SKIPPABLE_VIDEO, listener.onNonSkippableVideoLoaded);

        public static void requestAndroidMPermissions(IPermissionGrantedListener listener)
        {
            // Both permissions are answered at once with 0, whereas the real SDK asks the user on
            // the device.
            listener.writeExternalStorageResponse(0);
            listener.accessCoarseLocationResponse(0);
        }

        static void Loaded(int adType, System.Action onLoaded)
        {
            if ((ready & adType) != 0) Frames.Next(onLoaded);
        }

        static string Name(int adTypes) => adTypes switch
        {
            INTERSTITIAL => "interstitial",
            SKIPPABLE_VIDEO => "skippable video",
            BANNER_BOTTOM => "banner",
            NON_SKIPPABLE_VIDEO => "non-skippable video",
            _ => adTypes.ToString()
        };
    }
}

namespace AppodealAds.Unity.Common
{
    public interface IBannerAdListener
    {
        void onBannerLoaded();
        void onBannerFailedToLoad();
        void onBannerShown();
        void onBannerClicked();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoFailedToLoad();
        void onSkippableVideoShown();
        void onSkippableVideoClosed();
        void onSkippableVideoFinished();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoClosed();
        void onNonSkippableVideoFinished();
    }

    public interface IPermissionGrantedListener
    {
        void writeExternalStorageResponse(int result);
        void accessCoarseLocationResponse(int result);
    }
}
