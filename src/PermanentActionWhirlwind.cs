/*
 * Periodic delegate that hits with the actor's ability attack every target the resolver returns
 * for that actor, provided the target is strictly closer than the actor's attack distance. It
 * keeps no settings, so Init ignores its data, any two instances match, and a copy is a fresh
 * instance without an actor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PermanentActionWhirlwind: PermanentActionDelegate, IInfluence, IInfluenceSatelite {

	#region IInfluenceSatelite
	public Actor actor { get; set; }
	#endregion

	public void Do(ActorsResolver resolver) {
		List<Actor> targets = new List<Actor>(resolver.Targets(actor));
		foreach (Actor target in targets) {
			float distance = resolver.Distance(actor, target);
			if (distance < actor.GetState().approachProfile.attackDistance) {
				resolver.HitByAbilityATK(actor, target);
			}
		}
	}
	public void Init(XmlNode data) {
		// do nothing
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
	public virtual bool IsTheSame(IInfluence affect) {
		PermanentActionWhirlwind temp = affect as PermanentActionWhirlwind;
		return !(null == temp);
	}
	public virtual IInfluence MakeTheSame() {
		PermanentActionWhirlwind copy = new PermanentActionWhirlwind();
		return copy;
	}
	#endregion
}
