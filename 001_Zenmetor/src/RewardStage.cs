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
        public Configuration() : base()
        {
        }
    }

    public RewardStage()
        : base()
    {
    }

    public new Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
