/// <summary>
/// The list of possible mission categories
/// </summary>
public enum MissionCategory
{
	/// <summary>
	/// Values are explicit, so reordering the lines does not change them.
	/// </summary>
	NORMAL	= 0,
	CITY	= 1,
	STORY	= 2,
	MINE	= 3,
	RANDOM	= 4
};
