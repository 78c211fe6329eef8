/*
 * Applies one attack at once when started. A dead actor terminates the action. Otherwise the
 * resolver applies the hit profile to the target unless that target is lost, and the action
 * finishes either way.
 */
using UnityEngine;

public class ActorActionApplyAttack : ActorAction
{
	private ActorApproachProfile _approachProfile;
	private ActorHitProfile _profile;
	private Actor _actor;
	private Actor _target;
	private bool _isOffHand;

	public ActorActionApplyAttack (ActorsResolver resolver, ActorHitProfile profile, ActorApproachProfile approachProfile, Actor actor, Actor target, bool isOffHand) : base(resolver)
	{
		_profile = profile;
		_actor = actor;
		_target = target;
		_isOffHand = isOffHand;
		_approachProfile = approachProfile;
	}

	public override void Start()
	{
		base.Start ();

		if (!_actor.isAlive)
		{
			Terminate();
			return;
		}
		
		if (!_actor.GetState().IsTargetLost(_target))
		{
			// The flag is set on the profile object itself right before that object is handed to
			// ApplyAttack.
			_profile.isOffHand = _isOffHand;
			_resolver.ApplyAttack(_target, _actor, _profile, _approachProfile);
		}

		Finish();
	}
}
