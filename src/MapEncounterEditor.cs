/// <summary>
/// Exports a MapEncounter configuration with an "encounter_" id, plus the tags and outer id read
/// from the scene hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapEncounter")]
public class MapEncounterEditor : ConfigurationEditor {
    public MapEncounter.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "encounter_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
