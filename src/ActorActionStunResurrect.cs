/*
 * Revives an actor at a free spot. It picks the position, starts a resurrection effect there,
 * moves the hidden view to it and runs a queued delay, show, delay sequence. For example, with
 * animProfile.time 2.0 the actor stays hidden for 0.7 s, then its revival plays with
 * Resurrect(1.3). The sequence waits another 1.3 s, so the total is 2.0 s.
 */
using UnityEngine;


public class ActorActionStunResurrect : ActorActionSequence
{
	const float RESURRECT_DELAY= 0.7f;
	private ActorStunProfile _profile;
	private Actor _actor;
	private Vector2 _freePosition= Vector2.zero;

	public ActorActionStunResurrect(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base (resolver)
	{
		_actor= actor;
		_profile= profile;
	}

	/// <summary>
	/// Actors whose original team is HEROES use the resurrect search, and all others use the
	/// teleport search. The returned success decides whether the revival happens.
	/// </summary>
	private bool InitFreePosition()
	{
		var success=false;
		var state= _actor.GetState();
		var pfResolver= this._resolver.ctx.processes.Get<DungeonPathfindingResolver>();		
		if(Team.HEROES == state.originTeam)
		{		
			_freePosition= pfResolver.FindAnyPositionForResurrect(this._actor, out success);
		}
		else
		{
			_freePosition= pfResolver.FindAnyPositionForTeleport(this._actor, out success);
		}
		return success;
	}

	private void ShowActor()
	{
		this._actor.GetView().HideUnderGround(false);
		this._actor.GetView().SetVisibility(true, _resolver.IsActorSelected(_actor));
		this._actor.GetView().PlayAnimation(_profile.animProfile.animationName);
		this._actor.GetView().Resurrect(_profile.animProfile.time - RESURRECT_DELAY);
	}

	public override void Start()
	{
		// A dead actor or a missing free position finishes at once, with no effect.
		if(!_actor.isAlive || !InitFreePosition())
		{
			Finish();
			return;
		}

		//fx
		_resolver.abilityResolver.StartAction(new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.resurrectOneEffectName), _actor.GetView().GetPositionOnGroundByPosition2D(_freePosition)));

		_actor.GetView().MoveTo(_freePosition);
		_actor.GetView().SetVisibility(false, false);
        SoundManager.PlaySound("ReviveSingle");

		//wait while fx comes to full intensity
		Add(new ActorActionDelay(_resolver, RESURRECT_DELAY));
		//show actor	
		Add(new ActionCall(delegate() {
			ShowActor();
		}));

		// wait while revival animation ends, but subtract delay added earlier
		Add(new ActorActionDelay(_resolver, _profile.animProfile.time - RESURRECT_DELAY));

		base.Start();
	}

	protected override void Release ()
	{
		// While the action is still in the Started state, the flags and visibility are restored,
		// so the actor is not left hidden or invisible to aggro.
		if (actionState==ActionState.Started)
		{
			if( _actor.isAlive )
			{
				var state= _actor.GetState();
				state.invisibleForAggroList= false;
				state.movingToVisibleArea= false;
				this._actor.GetView().HideUnderGround(false);
				this._actor.GetView().SetVisibility(true, _resolver.IsActorSelected(_actor));
			}
		}

		base.Release();
	}
}
