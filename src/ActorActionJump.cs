/*
 * Builds a jump as a sequence: turn to the target point, play the take-off animation, run the
 * airborne animations alongside the movement, and finish with an optional landing animation.
 * jumpAnimations must hold at least four names, at indexes 0 to 3, and index 4 is used when
 * present.
 */
using UnityEngine;


public class ActorActionJump : ActorActionSequence
{
	private Actor		_actor;
	private Vector2 	_position;
	private string[] _jumpAnimations;
	
	private float		_speed;
	private float		_trajectoryHeight;
	
	public ActorActionJump(ActorsResolver resolver,
		                   Actor actor,
	                       string[]	 jumpAnimations,
	                       Vector2 position
	                       ) : base(resolver)
	{
		_jumpAnimations = jumpAnimations;
		_position = position;
		_actor = actor;
	}
	
	public override void Start()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		_speed = 15.0f;
		_trajectoryHeight = 0.2f;
		
		cmds.Add(new ActorActionLookAtTarget(_resolver, _actor, _position));
		cmds.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[0]));
		
		var parallel = new ActorActionAccord(_resolver);
		// The 2D position keeps world z in its y component, so this is the horizontal distance.
		var distance = new Vector2(_position.x - _actor.GetView().position.x, _position.y - _actor.GetView().position.z).magnitude;
		var jumpStartingTime = _actor.GetView().GetAnimationTime(_jumpAnimations[1]);
		var jumpEndingTime = _actor.GetView().GetAnimationTime(_jumpAnimations[3]);
		// Time left for the looping middle animation. With distance 6 and speed 15 the flight
		// takes 0.4 s; with a 0.15 s start animation and a 0.1 s end animation, 0.15 s remain. A
		// negative result skips the middle part.
		var jumpMiddleTime = distance / _speed - jumpStartingTime - jumpEndingTime;
		
		var animCmd = new ActorActionSequence(_resolver);
		animCmd.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[1]));
		
		if(0.0f < jumpMiddleTime)
		{
			animCmd.Add(new ActorActionPlayAnimation(_resolver, _actor, _jumpAnimations[2], jumpMiddleTime));
		}

		animCmd.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[3]));
		
		parallel.Add(animCmd);
		parallel.Add(new ActorActionJumpMoving(_resolver, _actor, _position, _speed, _trajectoryHeight));
		
		cmds.Add(parallel);
		
		if(4 < _jumpAnimations.Length)
		{
			cmds.Add(new ActorActionPlayAnimationEntirely(_resolver, _actor, _jumpAnimations[4]));
		}
		
		base.Start();
	}
	
	protected override void Release()
	{
		base.Release();
	}
}
