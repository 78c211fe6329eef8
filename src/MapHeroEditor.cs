/// <summary>
/// Exports a MapHero configuration with a "hero_" id, plus the tags and outer id read from the
/// hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapHero")]
public class MapHeroEditor : ConfigurationEditor {
    public MapHero.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() { 

        SetupEntityId(entityCfg, "hero_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
