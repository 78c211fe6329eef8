/// <summary>
/// Exports a MapMine configuration with a "mine_" id, plus the tags and outer id read from the
/// hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapMine")]
public class MapMineEditor : ConfigurationEditor {
    public MapMine.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "mine_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
