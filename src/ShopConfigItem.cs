using System.Xml.Serialization;

/// <summary>
/// One entry of the shop config, read from the store XML inside a group reference. An entry of the
/// override file is laid over the config's entry with the same id through Override; an empty
/// string there means "not set", so the destination keeps its own value.
/// </summary>
public abstract class ShopConfigItem
{
	[XmlAttribute("id")]
	public string id;

	/// <summary>
	/// The name shown for the entry.
	/// </summary>
	[XmlAttribute("nameId")]
	public string nameId;

	/// <summary>
	/// The picture or prefab the screens show for the entry.
	/// </summary>
	[XmlAttribute("prefab")]
	public string prefab;

	/// <summary>
	/// Store-side hash of the entry. Override does not carry it.
	/// </summary>
	[XmlAttribute("iTunesHash")]
	public string iTunesHash;

	public virtual void Override(ShopConfigItem dest)
	{
		if (!string.IsNullOrEmpty(id))
		{
			dest.id = string.Copy(id);
		}
		if (!string.IsNullOrEmpty(nameId))
		{
			dest.nameId = string.Copy(nameId);
		}
		if (!string.IsNullOrEmpty(prefab))
		{
			dest.prefab = string.Copy(prefab);
		}
	}

	public abstract ShopConfigItem Clone();
}
