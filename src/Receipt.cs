using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// The store's answer about one purchase. Only a paid one has an item; confirming it, once the goods
/// are delivered, finishes the purchase with the store.
/// </summary>
public class Receipt
{
    private ICInAppPurchase _store;

    public string SKU { get; private set; }

    /// <summary>
    /// Null for a cancelled or failed purchase.
    /// </summary>
    public PurchasedItem item { get; private set; }

    /// <summary>
    /// True when a query of owned items found the purchase, rather than a purchase just made.
    /// </summary>
    public bool isQueried { get; private set; }

    public Receipt(ICInAppPurchase store, string sku, PurchasedItem item, bool isQueried)
    {
        _store = store;
        SKU = sku;
        this.item = item;
        this.isQueried = isQueried;
    }

    public void Confirm()
    {
        _store.ConfirmReceipt(this);
    }
}
