/// <summary>
/// Holds one CombatStage.DungeonTutorial; CombatStageEditor uses the rightmost one inside its
/// gizmo.
/// </summary>
internal class CombatStage_TutorialEditor : ConfigurationPropertyEditor {
    public CombatStage.DungeonTutorial cfg;
}
