/*
 * Periodic delegate bound to an actor that reapplies a shared AOE at the actor view's current
 * position and 2D facing on each call, so the area follows the actor. Matching and copying go by
 * the shared AOE object, and a copy has no actor until one is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PermanentAOESatelite: PermanentActionDelegate, IInfluence, IInfluenceSatelite {

	public AOE _aoe;

	public PermanentAOESatelite(AOE aoe) {
		_aoe = aoe;
	}
	public Actor actor { get; set; }
	public void Do(ActorsResolver resolver) {
		_aoe.Do(actor.GetView().position, actor.GetView().forward2D);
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
		PermanentAOESatelite temp = influence as PermanentAOESatelite;
		if (temp != null) {
			return _aoe == temp._aoe;
		}
		return false;
	}
	public virtual IInfluence MakeTheSame() {
		PermanentAOESatelite copy = new PermanentAOESatelite(_aoe);
		return copy;
	}
	#endregion
}
