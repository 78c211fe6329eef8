namespace Zenmetor.Plugins.AInAppPurchase
{
    public enum ItemType
    {
        /// <summary>
        /// As the first member, an unset or default ItemType reads as Unknown.
        /// </summary>
        Unknown,
        InAppPurchase, // Non-consumable 
        InAppPurchaseManaged, // Non-consumable but android works like this (Android managed not google play)
        InAppPurchaseUnmanaged, // Consumables
        Subscription, // Auto Renewable
        MANAGED = InAppPurchaseManaged, // Android's name for it
    }
}
