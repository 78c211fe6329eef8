/// <summary>
/// Exports a MapCity configuration with a "city_" id, plus the tags and outer id read from the
/// hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapCity")]
public class MapCityEditor : ConfigurationEditor {
    public MapCity.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "city_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
