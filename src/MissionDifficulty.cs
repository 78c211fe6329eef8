/// <summary>
/// Possible mission difficulty levels
/// </summary>

public enum MissionDifficulty
{
    /// <summary>
    /// Uncompleted is -1, so Easy through VeryHard map to indices 0 to 3.
    /// </summary>
    Uncompleted = -1,
	Easy = 0,
	Normal = 1,
    Hard = 2,
    VeryHard = 3
};
