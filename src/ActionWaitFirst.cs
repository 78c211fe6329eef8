using System;
using System.Collections.Generic;

/// <summary>
/// Race group: finishes when the first child finishes and terminates the others that are still
/// running.
/// </summary>
public class ActionWaitFirst : GameAction
{
    protected List<GameAction> actions;

    private int actionsDone;

    /// Creates an empty parralel group
    public ActionWaitFirst()
	{
		this.actions = new List<GameAction>();
	}

	/// Creates a parralel group with given array of actions executed
    public ActionWaitFirst(GameAction[] actions)
	{
		this.actions=new List<GameAction>(actions);
	}

	/// Creates a parralel with the given list of actions executed
    public ActionWaitFirst(List<GameAction> actions)
	{
		this.actions=actions;
	}

	/// Creates a parralel group with the given single action executed
	public ActionWaitFirst(GameAction action)
	{
		this.actions=new List<GameAction>
		{
			action
		};
	}

	/// Creates a parralel group with the given two actions executed
	public ActionWaitFirst(GameAction action1, GameAction action2)
	{
		this.actions=new List<GameAction>
		{
			action1, action2
		};
	}

	/// Creates a parralel group with the given 3 actions executed
	public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3)
	{
		this.actions=new List<GameAction>
		{
			action1, action2, action3
		};
	}

	/// Creates a parralel group with the given 4 actions executed
	public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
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
		// An empty group finishes at once.
		if(actions.Count==0)
		{
			Finish();
		}
		foreach (GameAction action in actions)
		{
			if(actionState!=ActionState.Started)
			{
				break;
			}
			action.OnFinish += ActionDone;
			action.Start();
		}
	}
	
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

    /// Callback for actions ending, terminates the remaining ones and finishes the group
    private void ActionDone(GameAction action)
	{
		if(actionState==ActionState.Terminated)
		{
			return;
		}

        // Every handler is removed before termination, so a terminated sibling cannot trigger
        // ActionDone again.
        foreach (var a in actions)
        {
            a.OnFinish -= ActionDone;
            if (a != action && a.actionState == ActionState.Started)
            {
                a.Terminate();
            }
        }

	    Finish();
	}
    
}
