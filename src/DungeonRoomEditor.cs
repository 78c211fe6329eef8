/// <summary>
/// Exports a DungeonRoom configuration with a "room_" id, plus scene tags and outer id.
/// </summary>
public class DungeonRoomEditor : ConfigurationEditor {

    public DungeonRoom.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "room_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
