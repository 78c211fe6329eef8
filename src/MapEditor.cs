/// <summary>
/// Exports a Map configuration with a "map_" id, plus the tags and outer id read from the
/// hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/Map")]
public class MapEditor : ConfigurationEditor {
    public Map.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "map_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
