using System.Xml.Serialization;

/// <summary>
/// Root entity of a dungeon scene; its configuration adds nothing to the base.
/// </summary>
public class Dungeon : Entity
{
    [System.Serializable]
    [XmlType("Dungeon.Configuration")]
    public class Configuration : EntityConfiguration
    {
    }
}
