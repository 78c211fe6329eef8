/*
 * Pushes the actor along an offset of profile length in the given direction. Start freezes the
 * actor's own speed with an assigned-zero modification. It then finds the free point nearest the
 * push target on the field matching the actor's radius and builds a two-point path to it. Each
 * frame moves the view along that path with obstacle correction while speed decays. It finishes on
 * arrival or below speed 0.2, and terminates if the actor dies or no free point is found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActorSateliteKnockBack: ActorAction, IInfluence, IInfluenceSatelite {

	private ActorModification _speedModification;
	private Vector2 _direction;
	private Vector2 _finish;
	private float _speed;
	private float _delta;
	private DungeonPathfindingResolver _pfResolver;
	private ActorKnockBackProfile _profile;

	public ActorSateliteKnockBack(Vector2 direction, ActorKnockBackProfile profile): base(null) {
		_profile = profile;
		_speed = _profile.speed;
		// Scales the unit direction by the profile distance, so direction (3, 4) with distance 2
		// gives an offset of (1.2, 1.6).
		_direction = _profile.distance * direction.normalized;
	}

	#region IInfluenceSatelite
	public ActorAbilityProfile parent {
		get;
		set;
	}
	private Actor _actor;
	public Actor actor {
		get {
			return _actor;
		}
		set {
			// Accepts a new actor only before the action reaches the terminated state.
			if (actionState < ActionState.Terminated) {
				_actor = value;
			}
		}
	}
	#endregion

	private LinkedList<Vertex.Vector> _path = new LinkedList<Vertex.Vector>();

	public override void Start() {
		base.Start();
		if (!_actor.isAlive) {
			Terminate();
			return;
		}
		Actor.State confActor = _actor.GetState();
		_resolver.events.OnUpdate += Handle_Update;

		_speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 0.0f);
		confActor.confMgr.AddModification(_speedModification);

		_pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		PSField smallField = _pfResolver.GetSmallFieldByRadius(confActor.obstacle.radius, false);
		List<ObstaclePS> dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
		PSContext.AddDynamic(smallField, dynamicObstacles, confActor.obstacle.radius);

		if (!PSContext.TryGetFreeNearest(smallField, confActor.obstacle.position, confActor.obstacle.position + _direction, out _finish)) {
			Terminate();
			return;
		}
		_path.AddLast(smallField.VertexByPosition(_finish));
		_path.AddLast(smallField.VertexByPosition(confActor.obstacle.position));
		smallField.dynamicField = null;
	}
	void Handle_Update() {
		if (!_actor.isAlive) {
			Terminate();
			return;
		}
		if (_speed < 0.2f) {
			Finish();
			return;
		}
		List<ObstaclePS> dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
		PSField smallField = _pfResolver.GetSmallFieldByRadius(_actor.GetState().obstacle.radius, false);
		int segIdx;
		Vector2 position = PSContext.NextPosWithCorrection(Time.deltaTime, _path, _actor.GetState().obstacle.position, _finish, _speed, out segIdx, smallField, _actor.GetState().obstacle.radius, dynamicObstacles);
		// Index -1 terminates without moving; index 0 finishes but still applies this frame's
		// position below.
		if (segIdx == -1) {
			Terminate();
			return;
		}
		if (segIdx == 0) {
			Finish();
		}
		_actor.GetView().MoveTo(position, false);
		// Each frame removes 1/300 of the speed, so 6.0 becomes 5.98, and the update finishes once
		// it drops below 0.2.
		_speed -= _speed / 300.0f;
	}
	protected override void Release() {
		if (actionState == ActionState.Started) {
			if (_actor.isAlive) {
				_actor.GetState().confMgr.RemoveModification(_speedModification);
			}
			_resolver.events.OnUpdate -= Handle_Update;
		}
		base.Release();
	}

	#region IInfluence
	public void Stack() {
		// do nothing
	}
	public virtual IInfluence MakeTheSame() {
		// кроме `parent` все параметры одинаковы
		ActorSateliteKnockBack copy = new ActorSateliteKnockBack(_direction, _profile);
		return copy;
	}
	public virtual bool IsTheSame(IInfluence affect) {
		ActorSateliteKnockBack temp = affect as ActorSateliteKnockBack;
		if (temp != null) {
			return parent == temp.parent;
		}
		return false;
	}
	#endregion


	#region IInfluence implementation
	public bool IsStackable {
		get {
			return false;
		}
	}
	#endregion
}
