/*
 * The tracker AInAppPurchase.Init uses when none is given; each paid purchase's "purchase" action
 * goes through it to AStats.
 */
using Zenmetor.Plugins.AInAppPurchase.Dependencies;

namespace Zenmetor.Plugins.AInAppPurchase.Implementation
{
    /// <summary>
    /// IMobileAppTracking over the AStats plugin.
    /// </summary>
    public class AStatsMobileAppTracking : IMobileAppTracking
    {
        public void TrackAction(string action, params string[] args)
        {
            // The args array is handed on as the same array.
            AStats.MobileAppTracking.TrackAction(action, args);
        }
    }
}
