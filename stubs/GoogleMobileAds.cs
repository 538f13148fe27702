// Stand-in for the mobile ads SDK (GoogleMobileAds.Api): no ad is fetched. Setting up, loading,
// showing, hiding and destroying the banner are printed as lines.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Console.WriteLine($"[banner] set up at the {position}");
        }

        public void LoadAd(AdRequest request) => Console.WriteLine("[banner] loaded");
        public void Show() => Console.WriteLine("[banner] shown");
        public void Hide() => Console.WriteLine("[banner] hidden");
        public void Destroy() => Console.WriteLine("[banner] destroyed");
    }
}
