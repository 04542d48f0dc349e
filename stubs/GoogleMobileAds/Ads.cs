// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): banner and interstitial ads
// that only keep their loaded/shown state and log what they do.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class BannerView
    {
        public string AdUnitId { get; private set; }
        public bool Loaded { get; private set; }
        public bool Shown { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            AdUnitId = adUnitId;
            Debug.Log("[Ads] Banner " + adUnitId + " created at " + position);
        }

        // A loaded banner shows itself, as the real one does.
        public void LoadAd(AdRequest request)
        {
            // Loads at once and never fails, unlike the Mobile Ads SDK, which loads over the
            // network and may fail.
            Loaded = true;
            Shown = true;
            Debug.Log("[Ads] Banner loaded");
        }

        public void Show()
        {
            Shown = true;
            Debug.Log("[Ads] Banner shown");
        }

        public void Hide()
        {
            Shown = false;
            Debug.Log("[Ads] Banner hidden");
        }

        public override string ToString()
        {
            return "BannerView(" + AdUnitId + ", loaded " + Loaded + ", shown " + Shown + ")";
        }
    }

    public class InterstitialAd
    {
        public string AdUnitId { get; private set; }
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            // Loads at once and never fails; the SDK loads over the network and reports the result
            // later.
            loaded = true;
            Debug.Log("[Ads] Interstitial " + AdUnitId + " loaded");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[Ads] Interstitial not loaded, nothing shown");
                return;
            }
            loaded = false;
            Debug.Log("[Ads] Interstitial shown");
        }
    }
}
