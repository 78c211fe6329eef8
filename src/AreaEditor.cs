/// <summary>
/// Exports an Area configuration with an "area_" id, scene tags and outer id, and its transform as
/// a location whose scale is the gizmo radius.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/Area")]
public class AreaEditor : ConfigurationEditor {
    public Area.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "area_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.location = new Location(transform);
        entityCfg.location.scale = this.GetVisibleGizmoRadius();

        return entityCfg;
    }
}
