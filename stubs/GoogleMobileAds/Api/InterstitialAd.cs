// Stand-in for the ads plugin's interstitial: no ad service is reached. A load succeeds at once
// unless noFill is set, and Show prints the line the phone would show.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public static bool noFill;
        string adUnitId;
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd()
        {
            loaded = !noFill;
            if (!loaded && OnAdFailedToLoad != null)
                OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill for " + adUnitId });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (loaded)
                Engine.Print("Ad shown: " + adUnitId);
            loaded = false;
        }
    }
}
