/*
 * Rescales a named animation on the actor's legacy Animation component so it plays in the given
 * time, then finishes at once.
 */
using UnityEngine;

public class ActorActionSetAnimationTime : ActorAction
{
	private Actor _actor;
	private string _animatioName;
	private float _time;
	
	public ActorActionSetAnimationTime(ActorsResolver resolver, Actor actor, string animatioName, float time) : base(resolver)
	{
		_actor = actor;
		_animatioName = animatioName;
		_time = time;
	}

	public override void Start ()
	{
		base.Start();
		
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		var animState = _actor.GetView().go.animation[_animatioName];
		// Example: a length of 1.2 s and a time of 0.6 s give speed 2.
		animState.speed = animState.length / _time;
		
		this.Finish();
	}
}
