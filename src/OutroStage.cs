using System.Xml.Serialization;

/// <summary>
/// Last step of an encounter: loot, rewards and the way out; its configuration adds nothing to the
/// stage.
/// </summary>
public class OutroStage : DungeonStage
{
    [System.Serializable]
    [XmlType("OutroStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
    }
}
