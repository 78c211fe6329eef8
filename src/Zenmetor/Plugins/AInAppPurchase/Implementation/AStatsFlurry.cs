using Zenmetor.Plugins.AInAppPurchase.Dependencies;

namespace Zenmetor.Plugins.AInAppPurchase.Implementation
{
    /// <summary>
    /// IFlurry over the AStats plugin.
    /// </summary>
    public class AStatsFlurry : IFlurry
    {
        public void LogEvent(string name, params string[] args)
        {
            AStats.Flurry.LogEvent(name, args);
        }
    }
}
