/*
 * Typed-parameter action: Start(T) stores the parameter before running the base start, while the
 * parameterless Start does nothing.
 */
using UnityEngine;

public class ActionWait<T>: ActorAction {

	public object parent { get; set; }
	protected T _param;

	public ActionWait(ActorsResolver resolver): base(resolver) {
	}
	public virtual void Start(T param) {
		_param = param;
		base.Start();
	}
	public override void Start() {
		// do nothing
	}
}
