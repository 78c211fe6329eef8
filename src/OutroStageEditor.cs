/// <summary>
/// Exports an OutroStage configuration with an "outro_" id, scene tags, outer id, and its world x
/// as queue order.
/// </summary>
public class OutroStageEditor : ConfigurationEditor {

    public OutroStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "outro_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
