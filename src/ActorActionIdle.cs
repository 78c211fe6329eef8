/*
 * Keeps an idle actor animated and raises auto-attack requests. Start plays the idle animation,
 * clears underControl, and subscribes to the per-frame and 300 ms events, which Release removes.
 * Each frame restarts the idle animation when nothing is playing or its name has changed, and
 * counts down the auto-attack cooldown. The 300 ms tick may swap in a random idle animation.
 */
using UnityEngine;

public class ActorActionIdle : ActorAction
{
	private Actor _actor;
	private float _autoAttackTimeRest;
	private string _lastIdleAnimationName = string.Empty;
	
	public ActorActionIdle (ActorsResolver resolver, Actor actor) : base (resolver)
	{
		_actor = actor;
	}

	public override void Start ()
	{
		if (!ValidateActorState())
		{
			return;
		}

		_actor.GetView().PlayAnimation(_lastIdleAnimationName = _resolver.IdleAnimationName(_actor), false);
		_resolver.events.OnUpdate += Handle_Update;
		_resolver.events.OnUpdate300Ms += Handle_Update300Ms;
		_actor.GetState().underControl = false;
		_autoAttackTimeRest = _actor.GetState().autoAttackCooldownSec;
		base.Start ();
	}

	protected override void Release ()
	{
		_resolver.events.OnUpdate -= Handle_Update;
		_resolver.events.OnUpdate300Ms -= Handle_Update300Ms;

		base.Release ();
	}

	private bool ValidateActorState()
	{
		if (!_actor.isAlive)
		{
			Terminate();
			return false;
		}
		return true;
	}

	protected void Handle_Update()
	{
		if (!ValidateActorState())
		{
			return;
		}

		string idleAnimName = _resolver.IdleAnimationName(_actor);
		if (!_actor.GetView().go.animation.isPlaying || _lastIdleAnimationName != idleAnimName)
		{
			_actor.GetView().PlayAnimation(_lastIdleAnimationName = idleAnimName);
		}

		// The countdown is reset from the current cooldown after each trigger, so a 1.5 s cooldown
		// raises OnActorAutoAtack about every 1.5 s for as long as the action lasts.
		_autoAttackTimeRest -= Time.deltaTime;
		if (_autoAttackTimeRest <= 0)
		{
			LangUtils.InvokeEvent(_resolver.events.OnActorAutoAtack, _actor);
			_autoAttackTimeRest = _actor.GetState().autoAttackCooldownSec;
		}
	}

	private void Handle_Update300Ms()
	{
		if (!ValidateActorState())
		{
			return;
		}
		// occasionally interrupt the idle animation with a random one
		if (_actor.GetState().playRandomAnimation && RandomUtils.RaffleOff(0.03f) && _actor.GetView().IsAnimationPlaying(_lastIdleAnimationName))
		{
			_actor.GetView().PlayAnimation(_resolver.IdleRandomAnimationName(_actor));
		}
	}

	public override string ToString ()
	{
		return "Idle";
	}
}
