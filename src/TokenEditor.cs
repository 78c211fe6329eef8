/// <summary>
/// Exports a Token configuration with a "token_" id, scene tags, outer id, its transform as a
/// location, and the scene path from UnityUtils.GetPath.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/Token")]
public class TokenEditor : ConfigurationEditor {
    public Token.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "token_");
        SetupTagsAndOutterEntityId(entityCfg);

        entityCfg.location = new Location(transform);
        entityCfg.scenePath = UnityUtils.GetPath(transform);

        return entityCfg;
    }
}
