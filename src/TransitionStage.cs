using System.Xml.Serialization;

/// <summary>
/// The party moves from the current room to targetRoomId.
/// </summary>
public class TransitionStage : DungeonStage
{
    [System.Serializable]
    [XmlType("TransitionStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        public string targetRoomId = string.Empty;
        public bool isDirectTransition;
        public bool hasMiniGame;
    }

    public new Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
