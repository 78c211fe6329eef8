/*
 * AOE delegate that takes candidates from the resolver by team and target filter and hits each
 * target inside the area with the owning actor's ability attack; the area-wide action stays empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEChangeHPByATK: AOECastEffect {
	private Actor _actor;
	public AOEChangeHPByATK(Actor actor, GameObject prefab): base(prefab) {
		_actor = actor;
	}
	public override void Do(Vector3 position, ActorsResolver resolver, Actor target) {
		resolver.HitByAbilityATK(_actor, target);
	}
	public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets) {
		return resolver.Targets(team, targets);
	}
}
