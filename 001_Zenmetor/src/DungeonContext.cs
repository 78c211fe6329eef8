/// <summary>
/// Data handed back when leaving the dungeon: the battle visited and its result.
/// </summary>
public class DungeonOutput : ContextStartUpProfile
{
    public BattleInfo battleVisited;
    public BattleResult battleResult;
}


/// <summary>
/// Start-up data for entering a dungeon: which battle to load.
/// </summary>
public class DungeonInput : ContextStartUpProfile
{
    public BattleInfo battle;
}
