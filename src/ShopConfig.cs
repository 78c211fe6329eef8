using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The shop config (Assets/Configs/TextAssets/store.xml): groups of entries, read with the XML
/// serializer that the entry classes are marked up for.
/// </summary>
[XmlRoot("shop")]
public class ShopConfig
{
	[XmlElement("group")]
	public List<ShopConfigGroup> groups = new List<ShopConfigGroup>();

	public static ShopConfig Load(Stream stream)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ShopConfig));
		return serializer.Deserialize(stream) as ShopConfig;
	}

	/// <summary>
	/// Null when no group has that id.
	/// </summary>
	public ShopConfigGroup FindGroup(string id)
	{
		return groups.Find(g => g.id == id);
	}

	/// <summary>
	/// The first entry with that id, searching the groups in order; null when there is none.
	/// </summary>
	public ShopConfigItem FindItemById(string id)
	{
		foreach (ShopConfigGroup group in groups)
		{
			foreach (ShopConfigGroup.Reference reference in group.itemRefs)
			{
				if (reference.item != null && reference.item.id == id)
				{
					return reference.item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Lays each entry of the override over every entry of this config with the same id, in place,
	/// and returns this config. Entries of the override with no match are skipped.
	/// </summary>
	public ShopConfig Override(ShopOverride shopOverride)
	{
		foreach (ShopConfigItem overrideItem in shopOverride.items)
		{
			foreach (ShopConfigGroup group in groups)
			{
				foreach (ShopConfigGroup.Reference reference in group.itemRefs)
				{
					if (reference.item != null && reference.item.id == overrideItem.id && reference.item.GetType() == overrideItem.GetType())
					{
						overrideItem.Override(reference.item);
					}
				}
			}
		}
		return this;
	}
}
