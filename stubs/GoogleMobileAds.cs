// Plain stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no ad network is here, so every request fills at once and each load and show prints a line.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public enum AdSize { SmartBanner }

    public enum AdPosition { Bottom }

    public class InterstitialAd
    {
        bool loaded;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { loaded = true; Console.WriteLine("[ads] interstitial loaded"); }
        public bool IsLoaded() => loaded;
        public void Show() { if (loaded) Console.WriteLine("[ads] interstitial shown"); loaded = false; }
        public void Destroy() => loaded = false;
    }

    public class BannerView
    {
        AdPosition position;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }
        public void LoadAd(AdRequest request) => Console.WriteLine("[ads] banner shows at " + position);
    }

    public class Reward : EventArgs { }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId) { loaded = true; Console.WriteLine("[ads] rewarded video loaded"); }

        // Stands for the player watching a loaded video to its end.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("[ads] rewarded video played");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
