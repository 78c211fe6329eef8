/// <summary>
/// The enumerated states a mission can have
/// </summary>
public enum MissionState
{
	/// <summary>
	/// Unavailable is zero, so it is the default value of an unset field.
	/// </summary>
	Unavailable = 0,
	Taken = 1,
	Completed = 2,
	Failed = 3
};
