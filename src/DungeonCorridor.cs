using System.Xml.Serialization;

/// <summary>
/// A corridor between rooms; the scene object of the corridor is named "[corridorId]".
/// </summary>
public class DungeonCorridor : Entity
{
    [System.Serializable]
    [XmlType("DungeonCorridor.Configuration")]
    public class Configuration : EntityConfiguration
    {
        /// <summary>
        /// Ids of the rooms the corridor joins, in either direction.
        /// </summary>
        public string[] roomsConnected = new string[0];
    }

    public Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
