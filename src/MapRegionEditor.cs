/// <summary>
/// Exports a MapRegion configuration with a "region_" id, plus the tags and outer id read from the
/// hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapRegion")]
public class MapRegionEditor : ConfigurationEditor {
    public MapRegion.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "region_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
