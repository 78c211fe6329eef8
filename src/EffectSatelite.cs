/*
 * Plays a visual effect on one of the actor's dummies while the action runs. Without a prefab it
 * finishes at once. With auto-finish it finishes when the effect ends; otherwise it runs until
 * stopped. Release detaches and terminates the effect, and two instances match when prefab, dummy
 * and parent are all equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectSatelite: ActorAction, IInfluence, IInfluenceSatelite {

	protected GameObject _prefab;
	protected DummyMgr.Type _dummy;
	private ActorFX _actorFx;
	protected bool _autoFinish;

	public EffectSatelite(GameObject prefab, DummyMgr.Type dummy): base(null) {
		_prefab = prefab;
		_dummy = dummy;
	}
	public EffectSatelite(GameObject prefab, DummyMgr.Type dummy, bool autoFinish): base(null) {
		_prefab = prefab;
		_dummy = dummy;
		_autoFinish = autoFinish;
	}

	#region IInfluenceSatelite
	public Actor actor { get; set; }
	#endregion
	#region IInfluence
	public object parent { get; set; }
	#endregion

	public override void Start() {
		base.Start();
		if (null != _prefab) {
			_actorFx = new ActorFX(_prefab);
			_actorFx.Start(actor.GetView().dummies.Get(_dummy).gameObject);
			if (_autoFinish) {
				// Finish is subscribed as a method group, and Release removes the same handler
				// only under the same flag.
				_actorFx.OnFinish += Finish;
			}
		}
		else {
			Finish();
		}
	}

	#region IInfluence
	public virtual bool IsTheSame(IInfluence influence) {
		EffectSatelite temp = influence as EffectSatelite;
		return temp != null && _prefab == temp._prefab && _dummy == temp._dummy && parent == temp.parent;
	}
	public virtual IInfluence MakeTheSame() {
		EffectSatelite eff = new EffectSatelite(_prefab, _dummy, _autoFinish);
		eff.parent = parent;
		return eff;
	}
	public bool IsStackable {
		get {
			return false;
		}
	}
	public void Stack() {
		// do nothing
	}
	#endregion

	protected override void Release() {
		if (_actorFx != null) {
			if (_autoFinish) {
				_actorFx.OnFinish -= Finish;
			}
			_actorFx.Terminate();
			_actorFx = null;
		}
		base.Release();
	}
}
