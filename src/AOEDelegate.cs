/*
 * Contract for an area effect: applying it at a position, choosing target actors, starting and
 * stopping its effect on a parent AOE, and reporting completion.
 */
using UnityEngine;
using System.Collections.Generic;

public interface AOEDelegate
{ 
	void Do(Vector3 position, ActorsResolver resolver, Actor actor);
	void Do(Vector3 position, ActorsResolver resolver);
	
	IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets);

	void CastEffect(AOE parent);
	void StopEffect(AOE parent);
	
	bool isFinished();
	
	void UpdateStartParams(ref Vector3 position, ref Vector2 direction);
}
