using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Changes to the shop config (Assets/Configs/TextAssets/storeOverride.xml): entries that are laid
/// over the config's entries with the same id, e.g. to put an item on sale.
/// </summary>
[XmlRoot("shopOverride")]
public class ShopOverride
{
	[XmlElement("currencyItem", typeof(CurrencyShopItem))]
	[XmlElement("HeroShopItem", typeof(HeroShopItem))]
	[XmlElement("HeroPackShopItem", typeof(HeroPackShopItem))]
	[XmlElement("ItemShopItem", typeof(ItemShopItem))]
	public List<ShopConfigItem> items = new List<ShopConfigItem>();

	public static ShopOverride Load(Stream stream)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ShopOverride));
		return serializer.Deserialize(stream) as ShopOverride;
	}
}
