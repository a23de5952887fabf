// Stand-in for the Google Mobile Ads interstitial: it loads on the next frame (or fails while the
// device has no network), "shows" by printing, and closes after about a second of engine time. AdRequest stands in for the request's targeting.
using System;
using System.Threading;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public class InterstitialAd
    {
        const float ShowSeconds = 1f;
        readonly string mAdUnitId;
        bool mLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { mAdUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            Later(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                else
                {
                    mLoaded = true;
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            if (!mLoaded) return;
            mLoaded = false;
            Console.WriteLine("[Ads] interstitial " + mAdUnitId + " shown");
            CloseAt(Time.time + ShowSeconds);
        }

        // Checks once a frame until the time has come.
        void CloseAt(float time)
        {
            Later(() =>
            {
                if (Time.time < time) { CloseAt(time); return; }
                Console.WriteLine("[Ads] interstitial closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        static void Later(Action action) { SynchronizationContext.Current.Post(_ => action(), null); }
    }
}
