using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Shows interstitial ads. One is requested on wake and again after each one closes or fails to
/// load, so the next ShowInterstitialAd usually finds one ready; without one it does nothing.
/// </summary>
public class AdHandler : MonoBehaviour
{
    public string _InterstitialUnitId = "YOUR_INTERSTITIAL_UNIT_ID";

    private static AdHandler mAdHandler;
    private InterstitialAd mInterstitial;
    private bool mAdLoaded, mShowingAd;

    // Set in Awake so other scripts can use it from their Awake or Start.
    private void Awake()
    {
        mAdHandler = this;
        RequestInterstitial();
    }

    public static AdHandler pAdHandler { get { return mAdHandler; } }

    // True while an ad covers the game, so the pause it causes is not taken as leaving the game.
    public bool pShowingAd { get { return mShowingAd; } }

    public void ShowInterstitialAd()
    {
        if (!mAdLoaded) return;
        mAdLoaded = false;
        mShowingAd = true;
        mInterstitial.Show();
    }

    private void RequestInterstitial()
    {
        mInterstitial = new InterstitialAd(_InterstitialUnitId);
        mInterstitial.OnAdLoaded += (sender, args) => mAdLoaded = true;
        // Retried after a delay, so a device without network does not ask every frame.
        mInterstitial.OnAdFailedToLoad += (sender, args) => Invoke("RequestInterstitial", 30f);
        mInterstitial.OnAdClosed += (sender, args) => { mShowingAd = false; RequestInterstitial(); };
        mInterstitial.LoadAd(new AdRequest());
    }
}
