/*
 * AOE delegate that applies the resolver's resurrect-bomb hit to each target inside the area;
 * candidates come from the resolver by team and target filter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEResurrectBomb : AOECastEffect {
	public AOEResurrectBomb(GameObject prefab) : base(prefab) {}
	public override void Do(Vector3 position, ActorsResolver resolver, Actor actor) {
		resolver.HitByResurrectBomb(actor);
	}
	public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets) {
		return resolver.Targets(team, targets);
	}
}
