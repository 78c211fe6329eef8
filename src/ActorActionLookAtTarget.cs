/*
 * Turns the actor's view toward another actor's obstacle position or toward a fixed 2D point, and
 * finishes at once within the same Start call.
 */
using UnityEngine;

/// <summary>
/// This class forces the view of actor to the target view.
/// </summary>
public class ActorActionLookAtTarget : ActorAction
{
	private Actor 		_actor;
	private Actor		_target;

	private Vector2		_targetPosition;

	public ActorActionLookAtTarget(ActorsResolver resolver, 
								   Actor actor, 
								   Actor target) : base(resolver)
	{
		_actor = actor;
		_target = target;
	}

	public ActorActionLookAtTarget(ActorsResolver resolver, 
								   Actor actor, 
								   Vector2 targetPosition) : base(resolver)
	{
		_actor = actor;
		_targetPosition = targetPosition;
	}

	public override void Start()
	{
		base.Start();
		
		// Terminates when the actor is dead or, for an actor target, when the actor's state
		// reports that target as lost.
		if(!_actor.isAlive || (null != _target && _actor.GetState().IsTargetLost(_target)))
		{
			this.Terminate();
			return;
		}

		// A null _target means the constructor taking a point was used.
		_actor.GetView().LookAt2DPosition(null == _target ? _targetPosition : _target.GetState().obstacle.position);
		this.Finish();
	}
}
