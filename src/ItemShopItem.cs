/*
 * Shop entry read from XML attributes that can be laid over another entry. Override copies the
 * fields that are set onto a destination and remembers the destination's previous price and
 * currency. OnSale reports a discount when that remembered price is above the current one.
 */
using System.Xml.Serialization;

[XmlTypeAttribute("ItemShopItem")]
public class ItemShopItem : ShopConfigItem
{
	
	[XmlAttribute("currency")]
	public string currency;
	
	[XmlAttribute("price")]
	public int price;
	
	[XmlAttribute("texture")]
	public string texture;
	
	[XmlAttribute("description")]
	public string description;
	
	[XmlAttribute("rarity")]
	public string rarity;
	
	[XmlAttribute("visibility")]
	public Visibility visibility;
	
	[XmlAttribute("featured")]
	public bool featured;

	private int _oldPrice = -1;

	[XmlIgnore]
	public int oldPrice {
		get {
			return _oldPrice;
		}
		private set {
			_oldPrice = value;
		}
	}
	
    private string oldCurrency = string.Empty;
	
	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		ItemShopItem destAsset = dest as ItemShopItem;
		if (!string.IsNullOrEmpty(currency))
		{
			destAsset.oldCurrency = destAsset.currency;
			destAsset.currency = string.Copy(currency);
		}
		// A price of -1 in this entry means unset, so the destination keeps its own price and its
		// oldPrice.
		if (price != -1)
		{
			destAsset.oldPrice = destAsset.price;
			destAsset.price = price;
		}
		
		destAsset.visibility = visibility;
		destAsset.featured = featured;
	}
	
	public override ShopConfigItem Clone()
	{
		ItemShopItem newObj = new ItemShopItem();
		// Override on a fresh instance records its default price 0 as the old price, so the
		// source's own old values are copied over afterwards.
		Override(newObj);
		newObj.oldPrice = oldPrice;
		newObj.oldCurrency = oldCurrency;
		return newObj;
	}

	public bool OnSale()
	{
		return (oldPrice != -1) && (price < oldPrice);
	}
	
	public enum Visibility
	{
		ALWAYS_HIDE = -1,
		NORMAL,
		ALWAYS_SHOW
	}
}
