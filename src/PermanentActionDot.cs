/*
 * Periodic delegate that applies the resolver's dot hit to its bound actor on each call, passing
 * the constructor's attacker and the profile. Matching goes by profile only, so two instances with
 * the same profile and different attackers count as the same. Copies keep the attacker and profile
 * but not the bound actor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PermanentActionDot: PermanentActionDelegate, IInfluence, IInfluenceSatelite {

	private ActorDotProfile _profile;
	private Actor _attacker;

	public PermanentActionDot(Actor attacker, ActorDotProfile profile) {
		_attacker = attacker;
		_profile = profile;
	}

	public Actor actor { get; set; }
	public Actor attacker { get; set; }

	public void Do(ActorsResolver resolver) {
		resolver.HitOneTargetByDot(actor, _attacker, _profile);
	}

	#region IInfluence
	public virtual bool IsStackable {
		get {
			return false;
		}
	}
	public virtual void Stack() {
		// do nothing
	}
	public virtual bool IsTheSame(IInfluence influence) {
		PermanentActionDot temp = influence as PermanentActionDot;
		if (temp != null) {
			return _profile == temp._profile;
		}
		return false;
	}
	public virtual IInfluence MakeTheSame() {
		PermanentActionDot copy = new PermanentActionDot(_attacker, _profile);
		return copy;
	}
	#endregion
}
