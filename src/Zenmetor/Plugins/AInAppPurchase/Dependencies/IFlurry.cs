/*
 * Declares an event-logging dependency taking an event name and any number of string arguments,
 * including none.
 */
namespace Zenmetor.Plugins.AInAppPurchase.Dependencies
{
    public interface IFlurry
    {
        void LogEvent(string name, params string[] args);
    }
}
