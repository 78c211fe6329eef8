/*
 * Hero pack entry in the XML shop config, read from attributes. Override copies this entry onto
 * another HeroPackShopItem, and Clone does the same onto a new one.
 */
using System.Xml.Serialization;

[XmlType("HeroPackShopItem")]
public class HeroPackShopItem : ShopConfigItem
{
    [XmlAttribute("currency")]
    public string currency;

    [XmlAttribute("level")]
    public int level;

    [XmlAttribute("price")]
    public int price;

    [XmlAttribute("rarity")]
    public HeroPackRef.PackRarity rarity;

    [XmlAttribute("extraPriceCoef")]
    public int extraPriceCoef;

    public override void Override(ShopConfigItem dest)
    {
        base.Override(dest);

        var d = dest as HeroPackShopItem;

        if (!string.IsNullOrEmpty(currency))
            d.currency = string.Copy(currency);

        // A price or level of -1 leaves the destination's value alone, as an empty currency does.
        // Rarity and extraPriceCoef are always copied.
        if (price != -1) d.price = price;
        if (level != -1) d.level = level;


        d.rarity = rarity;

        d.extraPriceCoef = extraPriceCoef;
    }

    public override ShopConfigItem Clone()
    {
        var cloned = new HeroPackShopItem();
        Override(cloned);

        return cloned;
    }
}
