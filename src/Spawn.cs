/*
 * Area subtype whose GetCfg and Configuration hide Area's versions, with its own XmlType name for
 * serialization.
 */
using System;
using System.Xml.Serialization;

public class Spawn : Area
{
    public Spawn()
    {
    }

    public Spawn.Configuration GetCfg()
    {
        // Returns null when cfg is not a Spawn.Configuration.
        return this.cfg as Spawn.Configuration;
    }

    [Serializable]
    [XmlType("Spawn.Configuration")]
    new public class Configuration : Area.Configuration
    {
        public Configuration()
        {
        }
    }
}
