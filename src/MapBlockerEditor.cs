/// <summary>
/// Exports a MapBlocker configuration with a "blocker_" id, plus the tags and outer id read from
/// the scene hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapBlocker")]
public class MapBlockerEditor : ConfigurationEditor {
    public MapBlocker.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "blocker_");
        SetupTagsAndOutterEntityId(entityCfg);
        return entityCfg;
    }
}
