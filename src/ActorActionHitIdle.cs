/*
 * Waits out the rest of an attack's time in the idle animation. It ends early if abilities can be
 * auto-cast at start, or whenever the actor dies, loses its target, or would need longer to reach
 * the target than the time left.
 */
using UnityEngine;

public class ActorActionHitIdle : ActorActionDelay
{
	private Actor _actor;
	private ActorApproachProfile _approachProfile;

	public ActorActionHitIdle(ActorsResolver resolver, Actor actor, Actor target, float time, ActorApproachProfile approachProfile) 
		: base (resolver, time)
	{
		_actor = actor;
		_approachProfile = approachProfile;
	}

	private bool IsNotValid()
	{
		return !_actor.isAlive ||
		       _actor.GetState ().isTargetLost ||
		       _resolver.IsTargetReachableForTheTime(_actor, _actor.GetState ().target, _approachProfile) > timeRest;
	}

	public override void Start ()
	{
		if (_actor.isAlive && _resolver.abilityResolver.TryAutoCastAbilities(_actor))
		{
			Terminate();
			return;
		}

		if (IsNotValid())
		{
			Terminate();
			return;
		}

		_actor.GetView().PlayAnimation(_resolver.IdleAnimationName(_actor));
		
		base.Start ();
	}

	protected override void Handle_Update ()
	{
		if (IsNotValid())
		{
			Terminate();
			return;
		}
		
		base.Handle_Update ();
	}
}
