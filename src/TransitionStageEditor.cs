/// <summary>
/// Exports a TransitionStage configuration with a "transition_" id, scene tags, outer id, and its
/// world x as queue order.
/// </summary>
public class TransitionStageEditor : ConfigurationEditor {

    public TransitionStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "transition_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
