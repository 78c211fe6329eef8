/// <summary>
/// Holds one CombatStage.Spawn that CombatStageEditor adds to waves in x order.
/// </summary>
public class CombatStage_WaveEditor : ConfigurationPropertyEditor {
    public CombatStage.Spawn cfg;
}
