/// <summary>
/// Exports a Trigger configuration with a "trigger_" id, scene tags and outer id, and its transform
/// as a location whose scale is the gizmo radius.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/Trigger")]
public class TriggerEditor : ConfigurationEditor {
    public Trigger.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "trigger_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.location = new Location(transform);
        entityCfg.location.scale = this.GetVisibleGizmoRadius();

        return entityCfg;
    }
}
