/// <summary>
/// Wait-style actions that hold a scripted sequence until something happens to an actor. Each
/// resolves its actor through an IActorHandler when Start runs and finishes at once if that actor
/// is already dead. Otherwise it subscribes to the actors resolver's events and finishes on the
/// matching event or on the actor's death. Release removes every handler; removing one that was
/// never added has no effect on a C# event, so early exits need no special case. The first class
/// instead retries a custom ability on each update until it applies.
/// </summary>
public class DungeonAction_ActorApplyCustomAbility : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private string _abilityId;
	private IActorHandler _actorHandler;

	/// <summary>
	/// Only the handler is stored here. GetActor is called in Start, so the actor is whatever the
	/// handler returns at that moment.
	/// </summary>
	public DungeonAction_ActorApplyCustomAbility(DungeonContext ctx, IActorHandler actorHandler, string abilityId)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
        _abilityId = abilityId;
    }
    
    private void Handle_Update()
    {
	    // Retried on every update until the ability resolver reports success.
	    if (_ctx.processes.Get<ActorsResolver>().abilityResolver.ApplyCustomAbility(_actor, _abilityId))
	    {
		    Finish();
		}
    }
    
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor)
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    // A dead actor finishes straight away without the ability being tried.
	    if (!_actor.isAlive)
	    {
		    base.Start();
            Finish();
            return;
		}
	    
	    // An immediate success finishes without subscribing to any event.
	    if (_ctx.processes.Get<ActorsResolver>().abilityResolver.ApplyCustomAbility(_actor, _abilityId))
	    {
		    base.Start();
		    Finish();
		    return;
		}

	    // The actor's death also ends the wait, so repeated failures stop once the actor is
	    // killed.
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    _ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}

public class DungeonAction_ActorWaitApplyAbility : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;
	
	public DungeonAction_ActorWaitApplyAbility(DungeonContext ctx, IActorHandler actorHandler)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
    }
    
    /// <summary>
    /// Any ability that the tracked actor applies ends the wait; the profile is not inspected.
    /// </summary>
    private void Handle_ApplyAbility(Actor actor, ActorAbilityProfile profile)
    {
	    if (actor == _actor)
	    {
		    Finish();
		}
    }
    
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor)
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    if (!_actor.isAlive)
	    {
            Finish();
            return;
		}

	    _ctx.processes.Get<ActorsResolver>().events.OnApplyAbility += Handle_ApplyAbility;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnApplyAbility -= Handle_ApplyAbility;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}

public class DungeonAction_ActorWaitAttackFinished : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitAttackFinished(DungeonContext ctx, IActorHandler actorHandler)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
    }
    
    /// <summary>
    /// Finishes on the tracked actor's next finished attack, whatever the hit profile.
    /// </summary>
    private void Handle_AttackFinished(Actor actor, ActorHitProfile profile)
    {
	    if (actor == _actor)
	    {
		    Finish();
		}
    }
    
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor)
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    if (!_actor.isAlive)
	    {
            Finish();
            return;
		}

	    // Subscriptions are made only after the alive check, so an early exit leaves nothing to
	    // remove.
	    _ctx.processes.Get<ActorsResolver>().events.OnAttackFinished += Handle_AttackFinished;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnAttackFinished -= Handle_AttackFinished;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}

public class DungeonAction_ActorWaitAttackStarted : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private Actor _target;
	private IActorHandler _actorHandler;
	private IActorHandler _targetHandler;

	public DungeonAction_ActorWaitAttackStarted(DungeonContext ctx, IActorHandler actorHandler)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
    }

	/// <summary>
	/// With a target handler, only an attack on that specific target counts, and the target's death
	/// also ends the wait.
	/// </summary>
	public DungeonAction_ActorWaitAttackStarted(DungeonContext ctx, IActorHandler actorHandler, IActorHandler targetHandler)
    {
	    _actorHandler = actorHandler;
	    _targetHandler = targetHandler;
        _ctx = ctx;
    }
    
    private void Handle_AttackStarted(Actor actor, Actor target)
    {
	    if (actor == _actor)
	    {
		    // No target means any target will do. For an attack by the tracked actor on actor B,
		    // this finishes only if no target was set or B is the target.
		    if (_target == null || _target == target)
		    {
			    Finish();
			}
		}
    }
    
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor || (_target != null && target == _target))
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    if (_targetHandler != null)
	    {
		    _target = _targetHandler.GetActor();
		}
	    
	    // Either the actor or the given target already being dead ends the action before any
	    // subscription is made.
	    if (!_actor.isAlive || (_target != null && !_target.isAlive))
	    {
            Finish();
            return;
		}

	    _ctx.processes.Get<ActorsResolver>().events.OnAttackStarted += Handle_AttackStarted;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnAttackStarted -= Handle_AttackStarted;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}

public class DungeonAction_ActorWaitDeath : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;

	public DungeonAction_ActorWaitDeath(DungeonContext ctx, IActorHandler actorHandler)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
    }
    
    /// <summary>
    /// Only the tracked actor's death matters; other kills are ignored.
    /// </summary>
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor)
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    if (!_actor.isAlive)
	    {
            Finish();
            return;
		}

	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}

/// <summary>
/// The monster spawn action uses this to call PrepareToCombat once a spawned monster reaches its
/// rally point.
/// </summary>
public class DungeonAction_ActorWaitFinishMoving : GameAction
{
	private DungeonContext _ctx;
	private Actor _actor;
	private IActorHandler _actorHandler;
	private float _partHp;

	public DungeonAction_ActorWaitFinishMoving(DungeonContext ctx, IActorHandler actorHandler)
    {
	    _actorHandler = actorHandler;
        _ctx = ctx;
    }
    
    /// <summary>
    /// Finishes when the tracked actor reports that its movement has finished, or when it is killed
    /// first.
    /// </summary>
    private void Handle_MoveFinished(Actor actor)
    {
	    if (actor == _actor)
	    {
		    Finish();
		}
    }
    
    private void Handle_ActorKilled(Actor target)
    {
	    if (target == _actor)
	    {
		    Finish();
		}
    }

    public override void Start()
    {
	    _actor = _actorHandler.GetActor();
	    if (!_actor.isAlive)
	    {
		    base.Start();
            Finish();
            return;
		}

	    _ctx.processes.Get<ActorsResolver>().events.OnMoveFinished += Handle_MoveFinished;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
	    
        base.Start();
    }

	protected override void Release()
    {
	    _ctx.processes.Get<ActorsResolver>().events.OnMoveFinished -= Handle_MoveFinished;
	    _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		
	    base.Release();
    }
}
