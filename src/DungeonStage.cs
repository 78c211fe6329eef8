using System.Xml.Serialization;

/// <summary>
/// A step of an encounter. The stages of an encounter carry the encounter id among their tags and
/// run in zOrderInQueue order. Its XML name differs from the enum Tutorial.DungeonStage, so both
/// can be in one serializer.
/// </summary>
[XmlType("DungeonStageEntity")]
public class DungeonStage : Entity
{
    [System.Serializable]
    [XmlType("DungeonStage.Configuration")]
    public class Configuration : EntityConfiguration
    {
        [UnityEngine.HideInInspector]
        public float zOrderInQueue;

        public Configuration() : base()
        {
        }
    }

    public DungeonStage()
        : base()
    {
    }

    public Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
