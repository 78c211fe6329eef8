/*
 * Store plate exposing its item as CurrencyShopItem; null when Init gets another item type.
 */
using UnityEngine;

public class CurrencyStoreFrontItemPlate : StoreFrontItemPlate
{
    private CurrencyShopItem _currencyItem;

    public CurrencyShopItem currencyItem
    {
        get { return _currencyItem; }
    }

    public override void Init(ShopConfigItem item)
    {
        base.Init(item);
        _currencyItem = item as CurrencyShopItem;
    }
}
