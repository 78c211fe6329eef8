/*
 * AOE delegate driven by an AOE profile. It shakes once per application and hits each target
 * inside, passing the owner, the area centre projected onto the x/z plane, and the profile. It
 * finishes the AOE when the profile asks to stop on the owner's death. Its visual is a self effect
 * on the owner's dummy plus an area effect; the area effect is kept and terminated on stop when
 * the profile has a duration, and is otherwise left to run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AOECommon: AOECastEffect {
	private Actor _actor;
	private ActorAOEProfile _profile;
	private ActorFX _actorFX;
	public AOECommon(Actor actor, ActorAOEProfile profile): base(profile.effectPrefab) {
		_actor = actor;
		_profile = profile;
	}
	public override void UpdateStartParams(ref Vector3 position, ref Vector2 direction) {
	}
	public override void Do(Vector3 position, ActorsResolver resolver, Actor target) {
		resolver.HitOneTargetByAOE(target, _actor, new Vector2(position.x, position.z), _profile);
	}
	public override void Do(Vector3 position, ActorsResolver resolver) {
		resolver.abilityResolver.Shake(_profile.shakeProfile);
	}
	public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets) {
		return resolver.Targets(team, targets);
	}
	public override bool isFinished() {
		return _profile.stopIfOwnerDead == 1 && !_actor.isAlive;
	}
	public override void CastEffect(AOE parent) {
		if (_actor.isAlive && _profile.selfEffect != null) {
			ActorFX actorFX = new ActorFX(DungeonUtils.LoadFXPrefab(_profile.selfEffect.prefabName));
			actorFX.Start(_actor.GetView().dummies.Get(_profile.selfEffect.dummy).gameObject);
		}
		if (!float.IsNaN(_profile.duration)) {
			// long term
			if (null != _prefab) {
				_actorFX = new ActorFX(_prefab);
				_actorFX.OnFinish += Handle_ActorFXOnFinish;
				_actorFX.Start(parent.position, parent.direction, parent.form.distance);
			}
		}
		else {
			base.CastEffect(parent);
		}
	}
	/// <summary>
	/// Drops the kept effect once it ends by itself, so StopEffect does not terminate it a second
	/// time.
	/// </summary>
	private void Handle_ActorFXOnFinish(GameAction cmd) {
		if (_actorFX != null) {
			_actorFX.OnFinish -= Handle_ActorFXOnFinish;
			_actorFX = null;
		}
	}
	public override void StopEffect(AOE parent) {
		if (_actorFX != null) {
			_actorFX.OnFinish -= Handle_ActorFXOnFinish;
			_actorFX.Terminate();
			_actorFX = null;
		}
		base.StopEffect(parent);
	}
}
