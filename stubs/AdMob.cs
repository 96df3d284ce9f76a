// Stand-in for the ad service: no ad network is reachable here, and none is rebuilt, so the
// banner shows no ad.
namespace Xamarinos.AdMob.Forms
{
    public static class CrossAdmobManager
    {
        public static void Init(string appId)
        {
        }
    }

    /// <summary>
    /// The Forms view that holds the ad banner; here it stays empty.
    /// </summary>
    public class AdBanner : Xamarin.Forms.View
    {
    }
}

namespace Xamarinos.AdMob.Forms.Android
{
    public static class AdBannerRenderer
    {
        public static void Init()
        {
        }
    }
}
