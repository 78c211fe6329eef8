/// <summary>
/// Exports a Dungeon configuration with a "dungeon_" id, plus scene tags and outer id.
/// </summary>
public class DungeonEditor : ConfigurationEditor {

    public Dungeon.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "dungeon_");
        SetupTagsAndOutterEntityId(entityCfg);
        return entityCfg;
    }
}
