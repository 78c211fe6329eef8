/*
 * Timed influence bound to an actor. Before termination, setting the actor also hands it to an
 * inner action that is a satellite, and copies keep this type.
 */
using UnityEngine;

public class ActorTimeSatelite: ActorTimeInfluence, IInfluence, IInfluenceSatelite {

	/// <summary>
	/// The cast to ActorAction selects the two-argument base constructor, which leaves the inner
	/// action empty.
	/// </summary>
	public ActorTimeSatelite(float duration): base((ActorAction)null, duration) {
		// do nothing
	}
	public ActorTimeSatelite(ActorAction cmd, float duration): base(cmd, duration) {
		// do nothing
	}

	#region IInfluenceSatelite
	private Actor _actor;
	public Actor actor {
		get {
			return _actor;
		}
		set {
			if (actionState < ActionState.Terminated) {
				_actor = value;
				IInfluenceSatelite temp = _cmd as IInfluenceSatelite;
				if (temp != null) {
					temp.actor = value;
				}
			}
		}
	}
	#endregion

	#region IInfluence
	public override IInfluence MakeTheSame() {
		ActorTimeSatelite copy = new ActorTimeSatelite(time);
		CopyTo(copy);
		return copy;
	}
	#endregion
}
