/// <summary>
/// Holds an immobile actor idle until its target becomes reachable, then finishes. It terminates
/// when the actor dies, loses the target or gains speed.
/// </summary>
public class ActorActionWaitTarget : ActorAction {
	private Actor _actor;
	private Actor _target;

	public ActorActionWaitTarget(ActorsResolver resolver, Actor actor) : base (resolver)
	{
		_actor= actor;
	}
	
	//
	// Start
	//
	
	public override void Start ()
	{
		base.Start();
		if( !_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed > 0)
		{
			Terminate();
			return;
		}

		// The target is captured once, so later checks follow it even if state.target changes.
		_target= _actor.GetState().target;
        LangUtils.InvokeEvent(_resolver.events.OnAttackStarted, _actor, _target);

		if(_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile))
		{
			Finish();
			return;
		}
		
		// Per-frame polling starts only when the target was not reachable at once.
		_resolver.events.OnUpdate += OnUpdate;    
		_actor.GetView().PlayAnimation(_resolver.IdleAnimationName(this._actor, false));
	}
	
	//
	// Events
	//
	
	private void OnUpdate()
	{        
		if( !_actor.isAlive || _actor.GetState().IsTargetLost(_target) || _actor.GetState().conf.speed > 0)
		{
			Terminate();
			return;
		}
		
		if(_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile) )
		{
			Finish();
			return;
		}       
	}
	
	protected override void Release ()
	{
		_resolver.events.OnUpdate -= OnUpdate;
	}


	public override string ToString()
	{
		return "WaitTarget";
	}
}
