/*
 * Wraps an optional action in a timed influence that lives for a fixed duration. Start starts the
 * wrapped action and then the countdown, and release terminates the wrapped action. The resolver
 * setter forwards to the wrapped action. Stacking restarts the countdown and forwards to a
 * stackable inner influence, and copies carry the resolver, the parent and a copy of the inner
 * influence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActorTimeInfluence: ActorActionDelay, IInfluence {

	protected ActorAction _cmd;
	public ActorTimeInfluence(float duration): base(null, duration) {
		// do nothing
	}
	public ActorTimeInfluence(ActorAction cmd, float duration): base(null, duration) {
		_cmd = cmd;
	}
	public object parent { get; set; }
	public ActorAction cmd {
		get {
			return _cmd;
		}
	}
	public override ActorsResolver resolver {
		set {
			if (actionState < ActionState.Terminated) {
				_resolver = value;
				if (_cmd != null) {
					_cmd.resolver = value;
				}
			}
		}
	}
	public override void Start() {
		if (_cmd != null) {
			_cmd.Start();
		}
		base.Start();
	}
	protected override void Release() {
		if (_cmd != null) {
			_cmd.Terminate();
		}
		base.Release();
	}

	#region IInfluence
	public void Stack() {
		if (actionState < ActionState.Terminated) {
			// Refreshes rather than extends: with 5 s in total and 1 s left, stacking brings the
			// countdown back to 5 s, not 6.
			timeRest = time;
			IInfluence impedance = _cmd as IInfluence;
			if (impedance != null && impedance.IsStackable && impedance.IsStackable) {
				impedance.Stack();
			}
		}
	}
	protected void CopyTo(ActorTimeInfluence copy) {
		copy.resolver = _resolver;
		copy.parent = parent;
		IInfluence temp = _cmd as IInfluence;
		if (temp != null) {
			copy._cmd = temp.MakeTheSame() as ActorAction;
		}
	}
	public virtual IInfluence MakeTheSame() {
		ActorTimeInfluence copy = new ActorTimeInfluence(time);
		CopyTo(copy);
		return copy;
	}
	public virtual bool IsTheSame(IInfluence influence) {
		ActorTimeInfluence temp = influence as ActorTimeInfluence;
		if (temp != null) {
			IInfluence own = _cmd as IInfluence;
			IInfluence nw = temp._cmd as IInfluence;
			// Compares inner influences through the other's IsTheSame, so two wrappers without an
			// inner influence never match.
			bool isOwnTheSame = (nw != null) && nw.IsTheSame(own);
			return (parent == temp.parent) && isOwnTheSame;
		}
		return false;
	}
	#endregion


	public bool IsStackable {
		get {
			return true;
		}
	}
}
