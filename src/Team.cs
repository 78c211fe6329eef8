/// <summary>
/// The different sides or rules of engagement. Should be mapped with Attitude
/// </summary>
public enum Team
{
	NEUTRAL = 0,
	HEROES,
	MONSTERS,
	ALL,			// for targeting purposes
    /// <summary>
    /// TEAM_COUNT is 4 and counts ALL, which is a targeting value rather than a side.
    /// </summary>
    TEAM_COUNT
}
