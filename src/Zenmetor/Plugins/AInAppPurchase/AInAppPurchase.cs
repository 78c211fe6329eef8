using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase.Dependencies;
using Zenmetor.Plugins.AInAppPurchase.Implementation;

namespace Zenmetor.Plugins.AInAppPurchase
{
    /// <summary>
    /// The in-app purchase plugin: the game's side of the device's billing. Requests go to the
    /// billing service; its answers arrive through the listener that Init puts on the host object
    /// and come out as the events below. Results are logged to Flurry and MobileAppTracking.
    /// </summary>
    public static class AInAppPurchase
    {
        /// <summary>
        /// The product ids the store lists.
        /// </summary>
        public static event Action<IList<string>> StoreItemsReceived;

        /// <summary>
        /// A paid purchase not consumed yet; the flag is true when QueryOwnedItems found it.
        /// </summary>
        public static event Action<PurchasedItem, bool> PurchaseSucceeded;

        public static event Action<string> PurchaseCancelled;
        public static event Action<string> PurchaseFailed;
        public static event Action<PurchasedItem> PurchaseConsumed;

        private static IFlurry _flurry;
        private static IMobileAppTracking _mobileAppTracking;
        private static AInAppPurchaseListener _listener;

        /// <summary>
        /// A null dependency means the AStats one.
        /// </summary>
        public static void Init(GameObject host, IFlurry flurry, IMobileAppTracking mobileAppTracking = null)
        {
            _flurry = flurry ?? new AStatsFlurry();
            _mobileAppTracking = mobileAppTracking ?? new AStatsMobileAppTracking();
            _listener = host.GetComponent<AInAppPurchaseListener>();
            if (_listener == null)
            {
                _listener = host.AddComponent<AInAppPurchaseListener>();
            }
        }

        public static void Destroy()
        {
            if (_listener != null)
            {
                UnityEngine.Object.Destroy(_listener);
            }
            _listener = null;
        }

        public static bool IsInitialized
        {
            get { return _listener != null; }
        }

        public static bool IsPurchaseInProgress
        {
            get { return BillingStandIn.PurchaseInProgress; }
        }

        /// <summary>
        /// Without Init the billing service is not connected and the purchase fails at once.
        /// </summary>
        public static void RequestPurchase(string sku, ItemType itemType, string developerPayload)
        {
            if (!IsInitialized)
            {
                LangUtils.InvokeEvent(PurchaseFailed, sku);
                return;
            }
            _flurry.LogEvent("IAP_REQUEST", "sku", sku, "type", itemType.ToString());
            BillingStandIn.Buy(sku, developerPayload);
        }

        public static void QueryOwnedItems()
        {
            foreach (BillingStandIn.Purchase purchase in BillingStandIn.GetOwned())
            {
                LangUtils.InvokeEvent(PurchaseSucceeded, new PurchasedItem(purchase.sku, purchase.orderId), true);
            }
        }

        public static void QueryStoreItems(IList<string> skus)
        {
            LangUtils.InvokeEvent(StoreItemsReceived, BillingStandIn.QueryProducts(skus));
        }

        /// <summary>
        /// Finishes a delivered purchase, so it is no longer owned.
        /// </summary>
        public static void Consume(PurchasedItem item)
        {
            if (BillingStandIn.Consume(item.orderId))
            {
                LangUtils.InvokeEvent(PurchaseConsumed, item);
            }
        }

        /// <summary>
        /// The listener hands over each answer of the billing service.
        /// </summary>
        internal static void HandleAnswer(BillingStandIn.Answer answer)
        {
            _flurry.LogEvent("IAP_RESULT", "sku", answer.sku, "result", answer.outcome.ToString());
            switch (answer.outcome)
            {
                case BillingStandIn.Outcome.Paid:
                    _mobileAppTracking.TrackAction("purchase", answer.sku);
                    LangUtils.InvokeEvent(PurchaseSucceeded, new PurchasedItem(answer.sku, answer.purchase.orderId), false);
                    break;
                case BillingStandIn.Outcome.Cancelled:
                    LangUtils.InvokeEvent(PurchaseCancelled, answer.sku);
                    break;
                default:
                    LangUtils.InvokeEvent(PurchaseFailed, answer.sku);
                    break;
            }
        }
    }
}
