namespace Zenmetor.Plugins.AInAppPurchase
{
    /// <summary>
    /// A paid purchase as the billing service reports it.
    /// </summary>
    public class PurchasedItem
    {
        public readonly string sku;
        public readonly string orderId;

        public PurchasedItem(string sku, string orderId)
        {
            this.sku = sku;
            this.orderId = orderId;
        }
    }
}
