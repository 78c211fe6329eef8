/*
 * Restarts the named animation on a living actor and lasts for the delay given to the
 * ActorActionDelay base; ActorActionJump uses it for the looping middle of a jump, with a computed
 * length.
 */
using UnityEngine;

public class ActorActionPlayAnimation : ActorActionDelay
{
	private Actor _actor;
	private string _animatioName;
	
	public ActorActionPlayAnimation(ActorsResolver resolver, Actor actor, string animatioName, float delay) : base(resolver, delay)
	{
		_actor = actor;
		_animatioName = animatioName;
	}

	public override void Start ()
	{
		base.Start();
		
		if(_actor.isAlive)
		{
			var form = _actor.GetView();
			form.StopAnimation();
			form.PlayAnimation(_animatioName);
		}
	}
}
