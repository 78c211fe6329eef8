/// <summary>
/// Exports a DungeonCorridor configuration with a "corridor_" id, plus scene tags and outer id.
/// </summary>
public class DungeonCorridorEditor : ConfigurationEditor {

    public DungeonCorridor.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "corridor_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
