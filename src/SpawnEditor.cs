/// <summary>
/// Exports a Spawn configuration with a "spawn_" id, scene tags and outer id, and its transform as
/// a location whose scale is the gizmo radius.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/Spawn")]
public class SpawnEditor : ConfigurationEditor {
    public Spawn.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "spawn_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.location = new Location(transform);
        entityCfg.location.scale = this.GetVisibleGizmoRadius();
        return entityCfg;
    }
}
