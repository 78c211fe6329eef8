/*
 * Exports a combat stage ordered in its queue by world x, and builds its spawns, waves, boss, loot
 * and tutorial from property editors that lie inside its gizmo sphere.
 */
using System.Collections.Generic;

public class CombatStageEditor : ConfigurationEditor {

    public CombatStage.Configuration entityCfg;

    public override EntityConfiguration GetConfigurationForSerialize() {
        SetupEntityId(entityCfg, "combat_");
        SetupTagsAndOutterEntityId(entityCfg);

        // Takes world x from GetZOrder, so a stage placed further right gets a larger value.
        entityCfg.zOrderInQueue = GetZOrder();

        FoldProperties();
        return entityCfg;
    }

    private void FoldProperties() {
        List<CombatStage.Spawn> customWaves = new List<CombatStage.Spawn>();
        List<CombatStage.Spawn> preSpawns = new List<CombatStage.Spawn>();
        List<CombatStage.Spawn> waves = new List<CombatStage.Spawn>();
        CombatStage.Boss boss = null;
        CombatStage.Loot loot = null;
        CombatStage.DungeonTutorial tutorial = null;

        // The list comes sorted by ascending x, so the three lists keep left-to-right order and
        // the rightmost boss, loot or tutorial editor wins.
        List<ConfigurationPropertyEditor> ss = GetPropertiesInsideGizmoSortedByZOrder();
        foreach(ConfigurationPropertyEditor s in ss) {
            if(s is CombatStage_WaveEditor) {
                waves.Add((s as CombatStage_WaveEditor).cfg);
            }
            if(s is CombatStage_PreSpawnEditor) {
                preSpawns.Add((s as CombatStage_PreSpawnEditor).cfg);
            }
            if(s is CombatStage_CustomWaveEditor) {
                customWaves.Add((s as CombatStage_CustomWaveEditor).cfg);
            }
            if(s is CombatStage_BossEditor) {
                boss = (s as CombatStage_BossEditor).cfg;
            }
            if(s is CombatStage_LootEditor) {
                loot = (s as CombatStage_LootEditor).cfg;
            }
            if(s is CombatStage_TutorialEditor) {
                tutorial = (s as CombatStage_TutorialEditor).cfg;
            }
        }
        // With no matches, the lists become empty arrays and boss, loot and tutorial stay null.
        entityCfg.preSpawns = preSpawns.ToArray();
        entityCfg.waves = waves.ToArray();
        entityCfg.customWaves = customWaves.ToArray();
        entityCfg.boss = boss;
        entityCfg.loot = loot;
        entityCfg.tutorial = tutorial;
    }
}
