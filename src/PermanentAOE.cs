/*
 * Periodic delegate that reapplies a shared AOE at a fixed world position on each call, always
 * with direction (1, 1). Copies share the same AOE object and instances match by it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PermanentAOE: PermanentActionDelegate, IInfluence {

	public AOE _aoe;
	private Vector3 _position;

	public PermanentAOE(Vector3 position, AOE aoe) {
		_aoe = aoe;
		_position = position;
	}
	public void Do(ActorsResolver resolver) {
		_aoe.Do(_position, Vector2.one);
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
		PermanentAOE temp = influence as PermanentAOE;
		if (temp != null) {
			return _aoe == temp._aoe;
		}
		return false;
	}
	public virtual IInfluence MakeTheSame() {
		PermanentAOE copy = new PermanentAOE(_position, _aoe);
		return copy;
	}
	#endregion
}
