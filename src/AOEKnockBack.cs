/*
 * AOE delegate that knocks back each target inside the area from the area centre, projected onto
 * the x/z plane, with the given knock-back profile; it has no area-wide action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOEKnockBack: AOECastEffect {
	protected ActorKnockBackProfile _knockBackProfile;
	public AOEKnockBack(ActorKnockBackProfile knockBackProfile, GameObject prefab): base(prefab) {
		_knockBackProfile = knockBackProfile;
	}
	public override void Do(Vector3 position, ActorsResolver resolver, Actor actor) {
		resolver.abilityResolver.KnockBack(new Vector2(position.x, position.z), null, actor, _knockBackProfile);
	}
	public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets) {
		return resolver.Targets(team, targets);
	}
}
