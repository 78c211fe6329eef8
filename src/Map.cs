/*
 * Map entity whose GetCfg hides the base accessor and returns the bound configuration cast to
 * Map.Configuration, or null when it is another type.
 */
using System.Xml.Serialization;

public class Map : Entity
{
	[System.Serializable]
	[XmlType("Map.Configuration")]
	public class Configuration : EntityConfiguration
	{
		public Configuration() : base()
		{
		}
	}

	public Map()
		: base()
	{
	}

	public new Map.Configuration GetCfg()
	{
		return this.cfg as Map.Configuration;
	}
}
