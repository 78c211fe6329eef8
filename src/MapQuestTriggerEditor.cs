/*
 * Exports a MapQuestTrigger configuration with a "questTrigger_" id, plus the tags and outer id
 * read from the scene hierarchy.
 */
using UnityEngine;

[UnityEngine.AddComponentMenu("EpicHeroes/Entities/MapQuestTrigger")]
public class MapQuestTriggerEditor : ConfigurationEditor
{
    public MapQuestTrigger.Configuration entityCfg;
    public override EntityConfiguration GetConfigurationForSerialize() {

        SetupEntityId(entityCfg, "questTrigger_");
        SetupTagsAndOutterEntityId(entityCfg);

        return entityCfg;
    }
}
