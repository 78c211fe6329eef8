/*
 * Declares an action-tracking dependency taking an action name and any number of string arguments,
 * including none.
 */
namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    public interface IMobileAppTracking
    {
        void TrackAction(string action, params string[] args);
    }
}
