/*
 * A hero shop config item read from XML attributes. Override copies its set fields onto another
 * HeroShopItem, and Clone builds a fresh copy through that same Override.
 */
using System.Xml.Serialization;

[XmlType("HeroShopItem")]
public class HeroShopItem : ShopConfigItem
{
    [XmlAttribute("currency")]
    public string currency;
    [XmlAttribute("price")]
    public int price;

    [XmlAttribute("texture")]
    public string texture;

    [XmlAttribute("texturePortrait")]
    public string texturePortrait;


    public override void Override(ShopConfigItem dest) {
        base.Override(dest);
        HeroShopItem shopItem = dest as HeroShopItem;
        // If dest is not a HeroShopItem, only the base part is copied.
        if (shopItem == null) {
            return;
        }

        if (!string.IsNullOrEmpty(currency)) {
            shopItem.currency = string.Copy(currency);
        }
        // A price of -1 marks it as unset. A clone of an item priced -1 keeps the new object's
        // default price of 0.
        if (price != -1) {
            shopItem.price = price;
        }
        if (!string.IsNullOrEmpty(texture)) {
            shopItem.texture = string.Copy(texture);
        }
        if (!string.IsNullOrEmpty(texturePortrait)) {
            shopItem.texturePortrait = string.Copy(texturePortrait);
        }
    }

    public override ShopConfigItem Clone() {
        HeroShopItem clone = new HeroShopItem();
        Override(clone);
        return clone;
    }
}
