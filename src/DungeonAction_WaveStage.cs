using System.Collections.Generic;

/// <summary>
/// Holds the spawn profiles of one wave; it adds nothing to the sequence behaviour.
/// </summary>
public class DungeonAction_WaveStage : ActionSequence
{
    /// <summary>
    /// Spawning monsters data list.
    /// </summary>
    public List<MonsterSpawnProfile> monstersProfiles = new List<MonsterSpawnProfile>();
}
