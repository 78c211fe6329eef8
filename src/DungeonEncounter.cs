using System.Xml.Serialization;

/// <summary>
/// One encounter of a dungeon scene. Its id is the battle's encounterId, and the stages of the
/// encounter carry this id among their tags.
/// </summary>
public class DungeonEncounter : Entity
{
    [System.Serializable]
    [XmlType("DungeonEncounter.Configuration")]
    public class Configuration : EntityConfiguration
    {
    }
}
