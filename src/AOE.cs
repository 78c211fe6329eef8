/*
 * Applies an area effect in world space and owns its timing. Start stores position and direction
 * and has the delegate cast its visual. With both duration and delay NaN it applies once and
 * finishes at once; otherwise it subscribes to the per-frame update. Each application runs the
 * delegate's area-wide action, then its per-target action on every candidate whose obstacle circle
 * lies inside the form. NaN marks a timer as unused, and the delegate can end the effect early or
 * move it each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public struct AOEStartParams {
	public Vector3 position;
	public Vector2 direction;
	public AOEStartParams(Vector3 position, Vector2 direction) {
		this.position = position;
		this.direction = direction;
	}
}

public class AOE: ActionWait<AOEStartParams> {

	public Team team { get; private set; }
	public ActorTargets targets { get; private set; }
	public ActorFormProfile form;
	public AOEDelegate doDelegate { get; set; }
	public Vector3 position { get; private set; }
	public Vector2 direction { get; private set; }
	public float duration { get; set; }
	public float delay { get; set; }
	public float period { get; set; }
	private float _periodRest;
	private float _durationRest;
	private float _delayRest;

	public AOE(ActorsResolver resolver, Team team, ActorTargets targets): base(resolver) {
		this.team = team;
		this.targets = targets;
	}
	public void Do() { Do(position, direction); }
	public void Do(Vector3 position_, Vector2 direction_) {
		List<Actor> targets = new List<Actor>(doDelegate.Targets(_resolver, team, this.targets));
		Vector2 position = UnityUtils.CutYAxis(position_);
		doDelegate.Do(position_, _resolver);
		foreach(Actor target in targets) {
			if (form.isPositionInside(position, direction_, target.GetState().obstacle.position, target.GetState().obstacle.radius)) {
				doDelegate.Do(position_, _resolver, target);
			}
		}
		// Every application restarts the period countdown, so with period 0.5 the next repeat
		// lands 0.5 s after the last hit, including the delayed one.
		_periodRest = period;
	}
	private void Handle_Update() {
		if (!float.IsNaN(delay)) {
			_delayRest -= Time.deltaTime;
			if (_delayRest <= 0) {
				Do();
				delay = float.NaN;
			}
		}
		if (!float.IsNaN(duration)) {
			_durationRest -= Time.deltaTime;
			if (_durationRest <= 0) {
				duration = float.NaN;
			}
		}
		// Finishes once both timers are spent, so a NaN duration with a delay ends right after the
		// delayed hit.
		if ((float.IsNaN(duration) && float.IsNaN(delay)) || doDelegate.isFinished()) {
			Finish();
			return;
		}
		if (!float.IsNaN(period) && float.IsNaN(delay)) {
			_periodRest -= Time.deltaTime;
			if (_periodRest <= 0) {
				Do();
			}
		}
		Vector3 position_ = position;
		Vector2 direction_ = direction;
		doDelegate.UpdateStartParams(ref position_, ref direction_);
		position = position_;
		direction = direction_;
	}
	public override void Start(AOEStartParams aoeParams) {
		position = aoeParams.position;
		direction = aoeParams.direction;
		_durationRest = duration;
		_delayRest = delay;
		doDelegate.CastEffect(this);
		if (float.IsNaN(duration) && float.IsNaN(delay)) {
			Do();
			Finish();
			return;
		}
		_resolver.events.OnUpdate += Handle_Update;
		base.Start(aoeParams);
	}
	protected override void Release() {
		if (actionState == ActionState.Started) {
			doDelegate.StopEffect(this);
			_resolver.events.OnUpdate -= Handle_Update;
		}
		base.Release();
	}
}
