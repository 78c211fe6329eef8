using System.Xml.Serialization;

/// <summary>
/// A shop entry bought with real money through the store. Its state says whether the store offers
/// the product now; IAPProcessor keeps it up to date.
/// </summary>
public abstract class IAPShopConfigItem : ShopConfigItem
{
	public enum State
	{
		NotAvailable,
		AvailableForPurchase
	}

	[XmlAttribute("productId")]
	public string productId;

	/// <summary>
	/// The product's list price in US dollars, as the analytics report it.
	/// </summary>
	[XmlAttribute("defaultPrice")]
	public float defaultPrice;

	/// <summary>
	/// Null when the config does not say; the plates then show no sale ribbon.
	/// </summary>
	[XmlIgnore]
	public bool? defaultIsOnSale;

	[XmlAttribute("onSale")]
	public bool onSaleAttribute
	{
		get { return defaultIsOnSale.GetValueOrDefault(); }
		set { defaultIsOnSale = value; }
	}

	[XmlIgnore]
	public bool onSaleAttributeSpecified
	{
		get { return defaultIsOnSale.HasValue; }
		set { }
	}

	[XmlIgnore]
	public State state = State.NotAvailable;

	/// <summary>
	/// An empty product id, a zero price or an unset sale flag leaves the destination's own value. The state is
	/// not copied: it belongs to the store, not to the config.
	/// </summary>
	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		IAPShopConfigItem destItem = dest as IAPShopConfigItem;
		if (!string.IsNullOrEmpty(productId))
		{
			destItem.productId = string.Copy(productId);
		}
		if (defaultPrice != 0f)
		{
			destItem.defaultPrice = defaultPrice;
		}
		if (defaultIsOnSale.HasValue)
		{
			destItem.defaultIsOnSale = defaultIsOnSale;
		}
	}

	/// <summary>
	/// Starts the store purchase of the product; the caller follows the transaction through
	/// ICInAppPurchase.
	/// </summary>
	public void Buy()
	{
		CGlucnIAPInterface.BuyProduct(productId);
	}

	public abstract void Deliver();
}
