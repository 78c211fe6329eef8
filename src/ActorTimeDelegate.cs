/*
 * Influence that is started on and stopped for a given actor.
 */
using UnityEngine;

public interface ActorTimeDelegate : IInfluence
{
	void Start(Actor actor);
	void Stop(Actor actor);
}
