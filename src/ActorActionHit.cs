/*
 * Performs one attack on the actor's current target. Start pops the attack profile, prepares it,
 * queues a sequence for one or both hands and then raises OnAttackFinished. Each hand's sequence
 * turns toward the target, plays the sound and a timed attack animation whose callback applies the
 * damage. It then lets the ability resolver react to a changed target, may switch to a
 * change-position action, and idles for the rest of the hand's time.
 */
using UnityEngine;

public class ActorActionHit : ActorActionSequence, IActorCastBlock
{
	private Actor _actor;
	private Actor _target;
	private ActorHitProfile _profile;
	private ActorApproachProfile _approachProfile;
	
	public ActorActionHit(ActorsResolver resolver, Actor actor, bool movingIsAvailable, ActorApproachProfile approachProfile) : base(resolver)
	{
		_actor = actor;
		_approachProfile = approachProfile;
	}

	/// <summary>
	/// The hand's time is the animation profile's own time when defaultAnimationTime is 1, and
	/// otherwise its share of the fire rate. The animation runs for the shorter of that time and
	/// the clip length, and any remainder goes to ActorActionHitIdle. With a 1.2 s time and a 0.8 s
	/// clip, it plays 0.8 s and then idles 0.4 s; with a 1.5 s clip, it is set to 1.2 s and idles
	/// 0.
	/// </summary>
	private void AddOneHandSequenceWithCallBack(ActorHitProfile profile, ActorHitOneHandProfile oneHandProfile,
        float timeByFireRate, bool isOffHand)
    {
        ActorAnimationProfile animProfile = profile.crit ? oneHandProfile.critAnimProfile : oneHandProfile.animProfile;

        float animationTime = oneHandProfile.defaultAnimationTime == 1 ? animProfile.time : timeByFireRate;

        AnimationState state = _actor.GetView().go.animation[animProfile.animationName];
        float minAnimationTime = state.length > animationTime ? animationTime : state.length;

        cmds.Add(new ActorActionLookAtTarget(_resolver, _actor, _actor.GetState().target));
        cmds.Add(new ActionCall(() =>
        {
            if (!string.IsNullOrEmpty(profile.mainHand.attackSoundId))
            {
                SoundManager.PlaySound(profile.mainHand.attackSoundId);
            }
        }));

        cmds.Add(new ActorActionSetAnimationTime(_resolver, _actor, animProfile.animationName, minAnimationTime));
        // The damage lands on whoever is the target when the callback fires, which can differ from
        // _target. The view turns toward a new target only when that target is reachable in the
        // no-miss zone.
        cmds.Add(new ActorActionPlayAnimationWithCallBack(_resolver, _actor, animProfile.animationName, minAnimationTime, (number)=> {
			if (_actor.isAlive && !_actor.GetState().isTargetLost)
			{
				Actor curtarget = _actor.GetState().target;

				if (_target != curtarget && 
				    _resolver.IsTargetReachableInNotMissZone(_actor, curtarget, _approachProfile))
				{
					_actor.GetView().LookAt2DPosition(curtarget.GetState().obstacle.position);
				}
				
				profile.isOffHand = isOffHand;
				_resolver.ApplyAttack(curtarget, _actor, profile, _approachProfile);
			}
		}));

        cmds.Add(new ActionCall(() =>
        {
            if (_actor.isAlive)
            {
                _resolver.abilityResolver.CheckChangedTarget(_actor, _approachProfile);
            }
        }));

		cmds.Add(new ActionCall(()=>{
			Actor.State  actorConf = _actor.GetState();
			if (actorConf.isAlive && actorConf.readyChangePosition)
			{
				// The change-position timer is reset whenever it is ready, even when validation
				// then fails.
				actorConf.resetTimeBeforeChangingPosition();
				// проверяем требования
				if (actorConf.changePositionConf.Validate(actorConf))
				{
 					// меняем позицию
					if (actorConf.changePositionConf.type == ActorApproachProfile.Type.TELEPORT)
					{
						_resolver.abilityResolver.StartAction(new ActorActionChangePositionTeleport(_resolver, _actor));
					}
					else
					{
						_resolver.abilityResolver.StartAction(new ActorActionChangePosition(_resolver, _actor));
					}
					// Terminating the hit drops its remaining steps, including the idle, while the
					// change-position action started above goes on separately.
					Terminate();

				}
			}
		}));
		
		float time = state.length > animationTime ? 0 : animationTime - state.length;
		cmds.Add(new ActorActionHitIdle (_resolver, _actor, _target, time, _approachProfile));
    }

    private void StartTwoHandsAttack (ActorHitProfile profile)	
	{
        AddOneHandSequenceWithCallBack(profile, profile.mainHand, profile.timeByFireRate / 2f, false);
        AddOneHandSequenceWithCallBack(profile, profile.offHand, profile.timeByFireRate / 2f, true);
	}

    private void StartOneHandAttack(ActorHitProfile profile)
    {
        AddOneHandSequenceWithCallBack(profile, profile.mainHand, profile.timeByFireRate, false);
    }

	public override void Start ()
	{
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.attackRate == 0)
		{
			base.Start();
			Terminate();
			return;
		}

		_target = _actor.GetState().target;


		_profile = _resolver.PopAttackProfile(_actor, true).hitProfile;

		_approachProfile = _approachProfile == null ? _actor.GetState().approachProfile : _approachProfile;


        _resolver.PrepareHitProfile(_actor, _profile);

        if (_profile.useOffHand)
        {
            StartTwoHandsAttack(_profile);
        }
        else
        {
            StartOneHandAttack(_profile);
        }

		cmds.Add(new ActionCall(()=>{
			LangUtils.InvokeEvent(_resolver.events.OnAttackFinished, _actor, _profile);
		}));

        base.Start ();
	}

	public bool blockAbilityCast
	{
		get
		{
			return actionState < ActionState.Finished && 
				cmds[cmdPtr] is ActorActionHitIdle == false &&
					_profile.blockAbilityCast == 1;
		}
	}
}
