/*
 * Serves as the default AOE delegate: both apply actions do nothing, Targets returns null, it
 * never reports itself finished, and it leaves position and direction unchanged. CastEffect spawns
 * an effect from the prefab at the parent's position and direction, passing the form distance, and
 * does nothing when no prefab was given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOECastEffect: AOEDelegate {

	protected GameObject _prefab;

	public AOECastEffect(GameObject prefab) {
		_prefab = prefab;
	}

	public virtual void Do(Vector3 position, ActorsResolver resolver, Actor actor) {
		// abstract
	}
	public virtual void Do(Vector3 position, ActorsResolver resolver) {
		// abstract
	}
	public virtual IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets) {
		return null;
	}
	public virtual void CastEffect(AOE parent) {
		if (null != _prefab) {
			ActorFX actorFx = new ActorFX(_prefab);
			actorFx.Start(parent.position, parent.direction, parent.form.distance);
		}
	}
	public virtual void StopEffect(AOE parent) {
	}
	public virtual bool isFinished() {
		return false;
	}
	public virtual void UpdateStartParams(ref Vector3 position, ref Vector2 direction) {
	}
}
