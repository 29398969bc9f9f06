// Stand-in for the Dordevel ads gateway (service not rebuilt): shows no ad, prints one line per request.
using System;

namespace Dordevel
{
    public static class DordevelLocator
    {
        private static readonly AdsPlugin plugin = new AdsPlugin();
        public static AdsPlugin getPlugin() => plugin;
    }

    public class AdsPlugin
    {
        public void ShowInterstitial() => Console.WriteLine("Ads: ShowInterstitial (no ad shown)");
        public void ShowRewardedVideoAd() => Console.WriteLine("Ads: ShowRewardedVideoAd (no ad shown)");
    }
}
