/// <summary>
/// Holds one CombatStage.Spawn that CombatStageEditor adds to customWaves in x order.
/// </summary>
public class CombatStage_CustomWaveEditor : ConfigurationPropertyEditor {
    public CombatStage.Spawn cfg;
}
