// Stand-in for the cross-promotion ad service (the maker's own ads for its other games): it only
// records at which locations its interstitials and banner are configured, and logs them.
using System.Collections.Generic;
using Core.Debugging;

public static class CrossPromotionLocations
{
    public const string INTERSTITIAL = "cross_promotion_interstitial";
    public const string BOOT_INTERS = "cross_promotion_boot_interstitial";
    public const string BANNER = "cross_promotion_banner";
}

public static class CrossPromotionInterstitialPopup
{
    private static readonly List<string> s_locations = new List<string>();

    public static void ConfigureCrossPromotionAds(params string[] locations)
    {
        s_locations.Clear();
        s_locations.AddRange(locations);
        Debugger.Log("Cross promotion interstitials at " + string.Join(", ", s_locations), Debugger.Severity.MESSAGE, (int)Debugger.Feature.ADS);
    }
}

public static class CrossPromotionBanner
{
    private static string s_location;

    public static void ConfigureCrossPromotionBannerAds(string location)
    {
        s_location = location;
        Debugger.Log("Cross promotion banner at " + s_location, Debugger.Severity.MESSAGE, (int)Debugger.Feature.ADS);
    }
}
