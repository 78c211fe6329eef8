/// <summary>
/// Holds one CombatStage.Loot; CombatStageEditor uses the rightmost one inside its gizmo.
/// </summary>
internal class CombatStage_LootEditor : ConfigurationPropertyEditor {
    public CombatStage.Loot cfg;
}
