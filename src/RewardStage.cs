using System.Xml.Serialization;

/// <summary>
/// Reward step of an encounter; its configuration adds nothing to the stage.
/// </summary>
public class RewardStage : DungeonStage
{
    [System.Serializable]
    [XmlType("RewardStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
    }
}
