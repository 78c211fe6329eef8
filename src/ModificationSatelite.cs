/*
 * Applies one shared actor modification while the action runs: Start adds it to the actor's
 * configuration before the base start, and release takes it off. Matching compares the
 * modification object itself, and a copy reuses that same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModificationSatelite: ActorAction, IInfluence, IInfluenceSatelite {

	private ActorModification modification;
	public ModificationSatelite(ActorModification modification): base(null) {
		this.modification = modification;
	}

	#region IInfluenceSatelite
	public Actor actor { get; set; }
	#endregion
	#region IInfluence
	public override void Start() {
		actor.GetState().confMgr.AddModification(modification);
		base.Start();
	}
	public bool IsTheSame(IInfluence affect) {
		ModificationSatelite temp = affect as ModificationSatelite;
		if (temp != null) {
			return modification == temp.modification;
		}
		return false;
	}
	public IInfluence MakeTheSame() {
		ModificationSatelite copy = new ModificationSatelite(modification);
		return copy;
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

	#region
	protected override void Release() {
		// Removal happens only when the state has reached Terminated or later at release time.
		if (actionState >= ActionState.Terminated) {
			actor.GetState().confMgr.RemoveModification(modification);
		}
		base.Release();
	}
	#endregion
}
