/*
 * XML-mapped shop entry for a currency pack. Override copies its sale, quantity and currency onto
 * another item, Clone builds a copy through Override, and Deliver raises Delivered.
 */
using System;
using System.Xml.Serialization;

[XmlType("currencyItem")]
public class CurrencyShopItem : IAPShopConfigItem
{
    [XmlAttribute("sale")]
    public int sale;
    [XmlAttribute("quantity")]
    public int quantity;
    [XmlAttribute("currency")]
    public string currency;

    public event Action Delivered;

    public override void Override(ShopConfigItem dest)
    {
        base.Override(dest);
        CurrencyShopItem destItem = dest as CurrencyShopItem;
        // A sale or quantity of zero leaves the destination's value unchanged, while currency is
        // always copied.
        if (sale != 0)
        {
            destItem.sale = sale;
        }
        if (quantity != 0)
        {
            destItem.quantity = quantity;
        }
        destItem.currency = currency;
    }

    public override ShopConfigItem Clone()
    {
        CurrencyShopItem clone = new CurrencyShopItem();
        Override(clone);
        clone.iTunesHash = iTunesHash;
        return clone;
    }

    public override void Deliver()
    {
        Delivered.InvokeEvent();
    }
}
