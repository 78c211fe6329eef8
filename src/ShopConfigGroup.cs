using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A group of the shop config: the prefab of its button and its entries in shop order.
/// </summary>
public class ShopConfigGroup
{
	/// <summary>
	/// One place in the group, holding the entry itself.
	/// </summary>
	public class Reference
	{
		[XmlAttribute("id")]
		public string id;

		/// <summary>
		/// Position in the shop; null when the config gives none.
		/// </summary>
		[XmlIgnore]
		public int? order;

		[XmlAttribute("order")]
		public int orderAttribute
		{
			get { return order.GetValueOrDefault(); }
			set { order = value; }
		}

		[XmlIgnore]
		public bool orderAttributeSpecified
		{
			get { return order.HasValue; }
			set { }
		}

		[XmlElement("currencyItem", typeof(CurrencyShopItem))]
		[XmlElement("HeroShopItem", typeof(HeroShopItem))]
		[XmlElement("HeroPackShopItem", typeof(HeroPackShopItem))]
		[XmlElement("ItemShopItem", typeof(ItemShopItem))]
		public ShopConfigItem item;
	}

	[XmlAttribute("id")]
	public string id;

	[XmlAttribute("prefab")]
	public string prefab;

	[XmlElement("ref")]
	public List<Reference> itemRefs = new List<Reference>();

	/// <summary>
	/// Null when no reference has that id.
	/// </summary>
	public Reference FindReference(string id)
	{
		return itemRefs.Find(r => r.id == id);
	}
}
