/*
 * Repeats a delegate's action every period seconds while running, counting down by frame time on
 * the update event. The first call comes one full period after Start, each call resets the
 * countdown, and release unsubscribes. Copies carry the period and a copy of the delegate, and two
 * instances match when their periods are equal and their delegates match.
 */
using System.Collections;
using System.Collections.Generic;

public class PermanentAction: ActorAction, IInfluence {

	public float period { get; set; }
	private float periodRest;
	public PermanentActionDelegate doDelegate;

	public PermanentAction(): base(null) {
	}
	public override void Start() {
		_resolver.events.OnUpdate += OnUpdate;
		periodRest = period;
		base.Start();
	}
	private void OnUpdate() {
		periodRest -= UnityEngine.Time.deltaTime;
		if (periodRest <= 0.0f) {
			// Fires at most once per frame: with period 0.01 and a 0.016 s frame, the countdown
			// reaches -0.006, fires once and resets to 0.01.
			Do();
		}
	}
	protected override void Release() {
		_resolver.events.OnUpdate -= OnUpdate;
		base.Release();
	}
	protected virtual void Do() {
		periodRest = period;
		doDelegate.Do(_resolver);
	}

	#region IInfluence
	public virtual bool IsTheSame(IInfluence affect) {
		PermanentAction temp = affect as PermanentAction;
		if (temp != null) {
			return period == temp.period && doDelegate.IsTheSame(temp.doDelegate);
		}
		return false;
	}
	protected void CopyTo(PermanentAction copy) {
		if (doDelegate != null) {
			copy.doDelegate = doDelegate.MakeTheSame() as PermanentActionDelegate;
		}
		copy.period = period;
	}
	public virtual IInfluence MakeTheSame() {
		PermanentAction copy = new PermanentAction();
		CopyTo(copy);
		return copy;
	}
	public virtual bool IsStackable {
		get {
			return false;
		}
	}
	public virtual void Stack() {
		// do nothing
	}
	#endregion
}
