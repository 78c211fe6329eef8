/// <summary>
/// Used primarily by monsters to handle object spawning and pooling of corpses for recycling
/// </summary>
public enum SpawnScenario
{
	/// <summary>
	/// Normal is zero, so an unset scenario means a full respawn.
	/// </summary>
	Normal,		// indicates a full-blown respawn with spawn particles and sound
	Instant,	// indicates an instantaneous spawn via cast of parasite/il spell.
};
