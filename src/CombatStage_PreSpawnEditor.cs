/// <summary>
/// Holds one CombatStage.Spawn that CombatStageEditor adds to preSpawns in x order.
/// </summary>
public class CombatStage_PreSpawnEditor : ConfigurationPropertyEditor {
    public CombatStage.Spawn cfg;
}
