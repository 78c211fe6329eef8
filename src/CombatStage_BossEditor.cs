/// <summary>
/// Holds one CombatStage.Boss; CombatStageEditor uses the rightmost one inside its gizmo.
/// </summary>
public class CombatStage_BossEditor : ConfigurationPropertyEditor {
    public CombatStage.Boss cfg;
}
