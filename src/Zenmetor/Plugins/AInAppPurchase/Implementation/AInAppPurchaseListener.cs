using UnityEngine;

namespace Zenmetor.Plugins.AInAppPurchase.Implementation
{
    /// <summary>
    /// Sits on the plugin's host object and takes the billing service's answers on the frame loop.
    /// </summary>
    public class AInAppPurchaseListener : MonoBehaviour
    {
        private void Update()
        {
            BillingStandIn.Answer answer;
            while (BillingStandIn.TryTakeAnswer(out answer))
            {
                AInAppPurchase.HandleAnswer(answer);
            }
        }
    }
}
