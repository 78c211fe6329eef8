/// <summary>
/// Exports a MapTreasure configuration with a "treasure_" id, plus the tags and outer id read from
/// the scene hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapTreasure")]
public class MapTreasureEditor : ConfigurationEditor {
    public MapTreasure.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "treasure_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
