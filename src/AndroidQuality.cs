/// <summary>
/// Ranks Tier_0 to Tier_4 as values 0 to 4, with Unknown last at 5.
/// </summary>
public enum AndroidQuality
{
	Tier_0,
	Tier_1,
	Tier_2,
	Tier_3,
	Tier_4,
	Unknown
}
