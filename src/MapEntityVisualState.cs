/// <summary>
/// Enumerates the various visual states of a map entity (hotspot)
/// </summary>
public enum MapEntityVisualState
{
	/// <summary>
	/// Activity currently unavailable (see MapEntityAttributes virtual functions for the reason)
	/// </summary>
	UnActive,
	
	/// <summary>
	/// Generic activity
	/// </summary>
	Common,
	
	/// <summary>
	/// Important activity - more likely to stand out within the world, and indicates some form of
	/// urgency or importance to the player
	/// </summary>
	Attractive,

	/// <summary>
	/// This activity is important, but not yet available to the player (without completing the current
	/// activity, for instance)
	/// </summary>
	SemiAttractive,
};
