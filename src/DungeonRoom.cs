using System.Xml.Serialization;

/// <summary>
/// A room of the dungeon. Spawns, formations, rally points and obstacles of the room carry the
/// room id among their tags; the scene object of the room is named "[roomId]".
/// </summary>
public class DungeonRoom : Entity
{
    [System.Serializable]
    [XmlType("DungeonRoom.Configuration")]
    public class Configuration : EntityConfiguration
    {
    }
}
