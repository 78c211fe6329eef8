/// <summary>
/// Exports an IntroStage configuration with an "intro_" id, scene tags, outer id, and its world x
/// as queue order.
/// </summary>
public class IntroStageEditor : ConfigurationEditor {

    public IntroStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "intro_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.zOrderInQueue = GetZOrder();
        return entityCfg;
    }
}
