using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows interstitial ads; the first one is requested when the controller is first used.
/// </summary>
public static class AdsController
{
    const string AD_UNIT_ID = "interstitial";

    static InterstitialAd interstitial;

    static AdsController()
    {
        RequestInterstitial();
    }

    /// <summary>
    /// Shows the loaded ad and returns true; with none loaded it returns false, first requesting
    /// the next one when requestIfNotLoaded is set, so that a later call can show it.
    /// </summary>
    public static bool ShowAds(bool requestIfNotLoaded)
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            return true;
        }

        if (requestIfNotLoaded)
            RequestInterstitial();
        return false;
    }

    static void RequestInterstitial()
    {
        interstitial = new InterstitialAd(AD_UNIT_ID);
        interstitial.OnAdFailedToLoad += (sender, args) => Debug.Log("Ad failed to load: " + args.Message);
        interstitial.LoadAd();
    }
}
