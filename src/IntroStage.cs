using System.Xml.Serialization;

/// <summary>
/// The party enters the dungeon in entryRoomId. A non-empty prevRoomId means the party comes in
/// through the corridor from that room.
/// </summary>
public class IntroStage : DungeonStage
{
    [System.Serializable]
    [XmlType("IntroStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        public string entryRoomId = string.Empty;
        public string prevRoomId = string.Empty;
        public bool useShortIntro;
    }

    public new Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
