// Stand-in for AdMob (GoogleMobileAds.Api): not the service, a plain stand-in that loads an ad on the
// next frame when it has an id, and prints what it would show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public List<string> testDevices = new List<string>();
        public bool childDirected;

        public class Builder
        {
            AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.testDevices.Add(deviceId);
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool value)
            {
                request.childDirected = value;
                return this;
            }

            public AdRequest Build() => request;
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    // What the banner and the interstitial share: the unit id and the loading.
    public class Ad
    {
        protected string id;
        protected bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected Ad(string adUnitId)
        {
            id = adUnitId;
        }

        // The answer comes on the next frame, never inside this call.
        public void LoadAd(AdRequest request)
        {
            Frames.Next(() =>
            {
                loaded = !string.IsNullOrEmpty(id);
                if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
                else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
            });
        }

        protected void Opened()
        {
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            // The player closes it on the next frame.
            Frames.Next(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base(adUnitId)
        {
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            Debug.Log("AdMob shows interstitial " + id);
            Opened();
        }
    }

    public class BannerView : Ad
    {
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId)
        {
        }

        public void Show() => Debug.Log("AdMob shows banner " + id);
        public void Hide() => Debug.Log("AdMob hides banner " + id);
    }
}
