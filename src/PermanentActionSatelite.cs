/*
 * Periodic action bound to an actor. Before termination, setting the actor also binds the delegate
 * when it is a satellite, so the delegate must be assigned before the actor; copies keep this
 * type.
 */
using UnityEngine;

public class PermanentActionSatelite: PermanentAction, IInfluence, IInfluenceSatelite {

	private Actor _actor;

	public PermanentActionSatelite(): base() {}

	public Actor actor {
		get {
			return _actor;
		}
		set {
			if (actionState < ActionState.Terminated) {
				_actor = value;
				if (doDelegate != null) {
					IInfluenceSatelite temp = doDelegate as IInfluenceSatelite;
					if (temp != null) {
						temp.actor = value;
					}
				}
			}
		}
	}
	public override IInfluence MakeTheSame() {
		PermanentActionSatelite copy = new PermanentActionSatelite();
		CopyTo(copy);
		return copy;
	}
}
