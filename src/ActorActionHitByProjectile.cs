/*
 * Plays a projectile hit as a sequence: an optional flight, an optional impact effect with its
 * delay, and then the OnActorHitByProjectile event carrying the point of impact.
 */
using UnityEngine;

public class ActorActionHitByProjectile : ActorActionSequence
{
	private Actor _actor;
	private Actor _target;
	private ActorHitProfile _profile;
	private Vector3 _finishPosition;
	
	public ActorActionHitByProjectile(ActorsResolver resolver,
	                                  Actor target, 
	                                  Actor actor,
	                                  ActorHitProfile profile) : base(resolver)
	{
		_actor = actor;
		_target = target;
		_profile = profile;
	}

	public override void Start()
	{
		if(!_actor.isAlive || !_target.isAlive)
		{
			this.Terminate();
			return;
		}
		
		var view = _target.GetView();

		// Serves as the impact point when there is no flight; the projectile step overwrites it
		// with the position it reports on arrival.
		_finishPosition = view.position;

		var oneHandProfile = _profile.currentOneHandProfile;
		
		if(!oneHandProfile.projectile.isEmpty)
		{
			cmds.Add(new ActorActionProjectile(_resolver, _target, _actor, oneHandProfile.projectile, (position) =>
			{
				_finishPosition = position;
			}));
		}

		if(!oneHandProfile.projectile.isEffectEmpty)
		{
			// The lambdas read _finishPosition when they run, not when they are queued, so they
			// see the point written by the projectile step.
			cmds.Add(new ActionCall(() =>
			{
				var projFX = new ActorFX(oneHandProfile.projectile.effectPrefab);
				projFX.Start(_finishPosition);
			}));

			if(0.0f < oneHandProfile.projectile.delay)
			{
				cmds.Add(new ActorActionDelay(_resolver, oneHandProfile.projectile.delay));
			}
		}

		cmds.Add(new ActionCall(() =>
		{
			LangUtils.InvokeEvent(_resolver.events.OnActorHitByProjectile, _target, _actor, _profile, _finishPosition);
		}));

		base.Start();
	}
}
