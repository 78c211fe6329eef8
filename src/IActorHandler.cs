using UnityEngine;

/// <summary>
/// Lets a component expose the Actor it belongs to.
/// </summary>
public interface IActorHandler
{
	// Returns actor
	Actor GetActor();
}
