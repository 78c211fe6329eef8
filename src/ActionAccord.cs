using System;
using System.Collections.Generic;

/// <summary>
/// Parallel group: starts every child at once and finishes only after all of them have finished.
/// </summary>
public class ActionAccord : GameAction
{
    protected List<GameAction> actions;

    /// <summary>
    /// Counts the children that have finished. It is compared with actions.Count, so a list that
    /// changes size after start would break the count.
    /// </summary>
    private int actionsDone;

	/// Creates an empty parralel group
    public ActionAccord()
	{
		this.actions = new List<GameAction>();
	}

	/// Creates a parralel group with given array of actions executed
    public ActionAccord(params GameAction[] actions)
	{
		this.actions=new List<GameAction>(actions);
	}

	/// Creates a parralel with the given list of actions executed
    public ActionAccord(List<GameAction> actions)
	{
		// Keeps the caller's list instead of copying it, so later changes to that list show up
		// here.
		this.actions=actions;
	}

	/// Creates a parralel group with the given single action executed
	public ActionAccord(GameAction action)
	{
		this.actions=new List<GameAction>
		{
			action
		};
	}

	/// Creates a parralel group with the given two actions executed
	public ActionAccord(GameAction action1, GameAction action2)
	{
		this.actions=new List<GameAction>
		{
			action1, action2
		};
	}

	/// Creates a parralel group with the given 3 actions executed
	public ActionAccord(GameAction action1, GameAction action2, GameAction action3)
	{
		this.actions=new List<GameAction>
		{
			action1, action2, action3
		};
	}

	/// Creates a parralel group with the given 4 actions executed
	public ActionAccord(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
	{
		this.actions=new List<GameAction>
		{
			action1, action2, action3, action4
		};
	}

	/// Adds the new action to the list of actions to be executed last
	/// Requires the sequence to be yet not started.
	public void Add(GameAction action)
	{
		if(actionState>=ActionState.Started)
		{
			throw new Exception("Adding new actions to sequences once it started is not supported currenly");
		}
		actions.Add(action);
	}

	/// Starts execution of the action, then iterates over internal actions, setting after finish
	/// event and starting each one.
	public override void Start()
	{
		base.Start();
		// An empty group finishes at once. Without this check it would never finish, because no
		// child callback ever fires.
		if(actions.Count==0)
		{
			Finish();
		}
		foreach (GameAction action in actions)
		{
			// The handler is attached before Start, so a child that finishes synchronously inside
			// Start is still counted.
			action.OnFinish += ActionDone;
			action.Start();
		}
	}
	
	/// <summary>
	/// Terminates every child, including children that have already finished.
	/// </summary>
	public override void Terminate ()
	{
		foreach (GameAction action in actions)
		{
			action.Terminate();
		}
		base.Terminate ();
	}

    /// Pauses all actions in the list. New actions added won't be started
    public override void Pause()
    {
        foreach (GameAction action in actions)
        {
            action.Pause();
        }
    }

    /// Resumes all actions in the list. New actions added won't be started
    public override void Resume()
    {
        foreach (GameAction action in actions)
        {
            action.Resume();
        }
    }

    /// Callback for actions ending, checks if it is the last one and finishes the group
    private void ActionDone(GameAction action)
	{
		// Ignores children that finish during or after termination, so a terminated group never
		// reports Finish.
		if(actionState==ActionState.Terminated)
		{
			return;
		}
		action.OnFinish -= ActionDone;
		actionsDone++;
		if(actionsDone==actions.Count)
		{
			Finish ();
		}
	}
}
