/// <summary>
/// Exports a DungeonEncounter configuration with an "encounter_" id, plus scene tags and outer id.
/// </summary>
public class DungeonEncounterEditor : ConfigurationEditor {

    public DungeonEncounter.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "encounter_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
