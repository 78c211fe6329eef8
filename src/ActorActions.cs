/*
 * Action building blocks that run on an actor's resolver and report through the OnFinish and
 * OnTerminate events of GameAction. ActorActionAccord starts all children at once and finishes
 * when all have finished; ActorActionSequence starts each child only after the previous one
 * finished; ActorActionWaitFirst ends as soon as any child finishes or terminates;
 * ActorActionDelay counts frame time down from the resolver's update event. In Accord and Sequence
 * a terminated child terminates the parent, and handlers are detached again in Release.
 * ActorActionAbility fills a sequence with animation steps around applying an ability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ActorAction : GameAction
{
	protected ActorsResolver _resolver;
	
    public ActorAction(ActorsResolver resolver)
	{
		_resolver = resolver;
	}

    public virtual ActorsResolver resolver
    {
        get { return _resolver; }
        set
        {
            // The resolver can only be swapped while the numeric action state is below 2; later
            // assignments are ignored without error.
            if(2 > (int)actionState)
            {
                _resolver = value;
            }
        }
    }

    public virtual bool isUninterrupted
    {
        get
        {
            return false;
        }
    }

    public override void Start()
    {
        base.Start();
    }
}

public class ActorActionAccord : ActorAction
{
	protected List<GameAction> cmds = new List<GameAction>();
    protected int cmdsDone;

    public ActorActionAccord(ActorsResolver resolver) : base(resolver) { }

    public ActorActionAccord(ActorsResolver resolver, List<GameAction> cmds) : base(resolver)
    {
        this.cmds = cmds;
    }

	public void Add(GameAction cmd)
	{
        // Children must be added before the state reaches 2, since Start walks the list and
        // subscribes only once.
        if (2 <= (int)actionState)
        {
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        cmds.Add(cmd);
	}

    public override void Start()
    {
        base.Start();
		// An empty accord finishes at once; otherwise each child is subscribed before it is
		// started, so a child that finishes inside its own Start is still counted.
		if (cmds.Count == 0)
		{
			Finish();
			return;
		}
		foreach (var cmd in cmds)
		{
			cmd.OnFinish += CommandDone;
			cmd.OnTerminate += CommandTerminated;
			cmd.Start();
		}
    }

	void CommandTerminated(GameAction cmd)
	{
		cmd.OnFinish -= CommandDone;
		cmd.OnTerminate -= CommandTerminated;
		Terminate();
	}

    void CommandDone(GameAction cmd)
    {
        cmd.OnFinish -= CommandDone;
		cmd.OnTerminate -= CommandTerminated;
        cmdsDone++;
        // Finish fires when the finished count equals the list size; with three children the third
        // CommandDone finishes the accord.
        if (cmdsDone == cmds.Count)
        {
            Finish();
        }
    }

	public override void Terminate ()
	{
		base.Terminate ();
		cmds.ForEach(delegate (GameAction x) {
			// Only children still in Started are terminated; finished or unstarted ones are left
			// alone.
			if(ActionState.Started == x.actionState)
			{
				x.Terminate();
			}
		});
	}        

    protected override void Release()
    {
        cmds.ForEach(delegate(GameAction x)
        {
            x.OnFinish -= CommandDone;
            x.OnTerminate -= CommandTerminated;
        });
        base.Release();
    }
}

public class ActorActionDelay : ActorAction
{
    protected float timeRest;
    protected float time;

	public ActorActionDelay(ActorsResolver resolver, float timeSec) : base(resolver)
	{
        time = timeSec;
	}

	public override void Start()
	{
		base.Start ();
		timeRest = time;
        // A zero or negative delay finishes during Start and never subscribes to updates.
        if (0 >= timeRest)
		{
            Finish();
            return;
        }
        _resolver.events.OnUpdate += Handle_Update;
    }

	protected virtual void Handle_Update()
	{
		// Each frame subtracts the frame time: a 0.5 s delay with 0.2 s frames ends on the third
		// update, at -0.1.
		timeRest -= UnityEngine.Time.deltaTime;
		if(0 >= timeRest)
		{
			Finish ();
		}
	}

	protected override void Release()
	{
        _resolver.events.OnUpdate -= Handle_Update; 
		base.Release();
	}
}

public class ActorActionSequence : ActorAction
{ 
	protected List<GameAction> cmds = new List<GameAction>();
	protected int cmdPtr;

    public ActorActionSequence(ActorsResolver resolver) : base(resolver) { }

    public ActorActionSequence(ActorsResolver resolver, List<GameAction> cmds_) : base(resolver)
    {
        cmds = cmds_;
    }

    public void Add(GameAction cmd)
    {
        if (2 <= (int)actionState)
        {
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        cmds.Add(cmd);
    }

	public override void Start()
	{
        base.Start();
		// Only the first child is started here; NextCommand starts the rest one at a time.
		if (cmds.Count==0) { Finish(); return; }
		cmds[0].OnFinish += NextCommand;
		cmds[0].OnTerminate += CommandTerminated;
		cmds[0].Start();
	}

	void CommandTerminated(GameAction cmd)
	{
		cmd.OnFinish -= NextCommand;
		cmd.OnTerminate -= CommandTerminated;
		Terminate();
	}

	void NextCommand(GameAction prev)
	{
		prev.OnFinish -= NextCommand;
		prev.OnTerminate -= CommandTerminated;
		// After the last child finishes cmdPtr equals the count and the sequence finishes; with
		// two children the second NextCommand call finishes it.
		cmdPtr += 1;
		if (cmdPtr == cmds.Count) {
			Finish();
			return;
		}
		cmds[cmdPtr].OnFinish += NextCommand;
		cmds[cmdPtr].OnTerminate += CommandTerminated;
		cmds[cmdPtr].Start();
	}

	public override void Terminate ()
	{
		base.Terminate ();
		cmds.ForEach(delegate (GameAction x) {
			if(ActionState.Started == x.actionState)
			{
				x.Terminate();
			}
		});
	}        

	protected override void Release ()
	{
		cmds.ForEach(delegate (GameAction x) {
			x.OnFinish -= NextCommand;
			x.OnTerminate -= CommandTerminated; 
		});
		base.Release();
	}
}
	
public class ActorActionWaitFirst : ActorAction
{
	protected List<GameAction> actions;
    private int actionsDone;

    public ActorActionWaitFirst(ActorsResolver resolver) : base(resolver)
	{
        actions = new List<GameAction>();
    }

    public ActorActionWaitFirst(ActorsResolver resolver, List<GameAction> actions) : base(resolver)
    {
        this.actions = actions;
    }

    public void Add(GameAction action)
    {
        if (2 <= (int)actionState)
        {
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        actions.Add(action);
    }

    public override void Start()
    {
		base.Start();
		if (actions.Count==0) {
            Finish();
        }
        foreach (var action in actions)
        {
            action.OnFinish += ActionDone;
			action.OnTerminate += ActionTerminated;
			action.Start();
        }
    }

    public override void Terminate()
    {
        base.Terminate();
        foreach (var action in actions)
        {
            action.Terminate();
        }
    }

    public override void Pause()
    {
        foreach (var action in actions)
        {
            action.Pause();
        }
    }

    public override void Resume()
    {
        foreach (var action in actions)
        {
            action.Resume();
        }
    }

    void ActionDone(GameAction action)
    {
		// Once this action is terminated, later reports are ignored. Otherwise the first child to
		// finish detaches every child and terminates those whose state value is 2 or less before
		// finishing.
		if(actionState == ActionState.Terminated)
		{
			return;
		}
		actions.ForEach(delegate(GameAction a) {
			a.OnFinish -= ActionDone; 
			a.OnTerminate -= ActionTerminated;
			if(2 >= (int)a.actionState)
			{
				a.Terminate();
			}
		});
		Finish();
    }

	void ActionTerminated(GameAction action)
	{
		if(actionState == ActionState.Terminated)
		{
			return;
		}
		actions.ForEach(delegate(GameAction a) {
			a.OnFinish -= ActionDone; 
			a.OnTerminate -= ActionTerminated;
			if(2 >= (int)a.actionState)
			{
				a.Terminate();
			}
		});
		Terminate();
	}
}

// Actions
public class ActorActionAbility : ActorActionSequence, IActorCastBlock
{
	private Actor _actor;
	private ActorAbilityProfile _ability;

    public ActorActionAbility(ActorsResolver resolver, ActorAbilityProfile ability, Actor actor) : base(resolver) 
	{
		_actor = actor;
		_ability = ability;
	}

    public bool blockAbilityCast { get { return true; } }

	public override void Start ()
	{        
		// A dead actor or a cast rate below 1 terminates the cast before anything is queued or
		// played.
		if(!_actor.isAlive || 1.0f > _actor.GetState().conf.castRate)
		{
			Terminate();
			return;
		}

        ActorAnimationProfile animProfile = _ability.animProfile;
		// sounds[0] plays when the cast starts and sounds[1] each time the ability is applied.
		SoundManager.PlaySound(_ability.reference.sounds[0]);
        if(0.0f < animProfile.time)
		{
			var animState = _actor.GetView().go.animation[animProfile.animationName];
            // The clip plays for the shorter of its length and the profile time; extra profile
            // time is filled with idle1. E.g. time 2 with a 1.5 s clip plays 1.5 s then 0.5 s of
            // idle1; a 3 s clip plays 2 s and adds no idle.
            var time = (animState.length > animProfile.time) ? animProfile.time : animState.length;
            cmds.Add(new ActorActionSetAnimationTime(_resolver, _actor, _ability.animProfile.animationName, time));
			cmds.Add(new ActorActionPlayAnimationWithCallBack(_resolver, _actor, animProfile.animationName, time,
                delegate(int callNumber) {
                    // Liveness is checked again inside the callback, since the actor may die while
                    // the animation runs; the callback's number is passed on to ApplyAbility.
                    if(_actor.isAlive)
					{
						SoundManager.PlaySound(_ability.reference.sounds[1]);
						_resolver.abilityResolver.ApplyAbility(_ability, _actor, callNumber);
					}
                }, _ability.amountCallback));

			var remainingTime = (animState.length > animProfile.time) ? 0.0f : animProfile.time - animState.length;
			if(0.0f < remainingTime)
			{
				cmds.Add (new ActorActionPlayAnimation(_resolver, _actor, "idle1", remainingTime));
			}
			LangUtils.InvokeEvent<Actor, ActorAbilityProfile>(_resolver.events.OnApplyAbility, _actor, _ability);
            // Steps are appended straight to cmds before base.Start, which then runs them in
            // order.
            base.Start();
        }else
        {
            if(_actor.isAlive)
            {
				SoundManager.PlaySound(_ability.reference.sounds[1]);
				_resolver.abilityResolver.ApplyAbility(_ability, _actor);
			}
			LangUtils.InvokeEvent<Actor, ActorAbilityProfile>(_resolver.events.OnApplyAbility, _actor, _ability);
			base.Start();
		}
	}

	public override string ToString ()
	{
		return "Cast";
	}
}
