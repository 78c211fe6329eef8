/// <summary>
/// Battle outcome choice with only Win and Lose, Win being zero.
/// </summary>
public enum DEBUG_BattleResult
{
	Win = 0,
	Lose
}
