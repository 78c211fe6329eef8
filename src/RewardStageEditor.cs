/// <summary>
/// Exports a RewardStage configuration with a "reward_" id, scene tags, outer id, and its world x
/// as queue order.
/// </summary>
public class RewardStageEditor : ConfigurationEditor {

    public RewardStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "reward_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
