using System;
using System.Collections.Generic;

/// <summary>
/// Runs its actions one after another. Each one starts only when the one before it finishes.
/// </summary>
public class ActionSequence : GameAction
{
    protected List<GameAction> actions;
	public ActionSequence()
    {
        this.actions = new List<GameAction>();
    }

    /// Creates a sequence with the given array of actions executed
    public ActionSequence(params GameAction[] actions)
    {
        this.actions = new List<GameAction>(actions);
    }

    /// Creates a sequence with the given list of actions executed
    public ActionSequence(List<GameAction> actions)
    {
        // Keeps the caller's list instead of copying it.
        this.actions = actions;
    }

    /// Creates a sequence with the given single action executed
    public ActionSequence(GameAction action)
    {
        this.actions = new List<GameAction>
		{
			action
		};
    }

    /// Creates a sequence with the given two actions executed
    public ActionSequence(GameAction action1, GameAction action2)
    {
        this.actions = new List<GameAction>
		{
			action1, action2
		};
    }

    /// Creates a sequence with the given 3 actions executed
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3)
    {
        this.actions = new List<GameAction>
		{
			action1, action2, action3
		};
    }

    /// Creates a sequence with the given 4 actions executed
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
    {
        this.actions = new List<GameAction>
		{
			action1, action2, action3, action4
		};
    }

    /// Index of the action, that is pointed as current right now
    protected int curActionPtr { get; private set; }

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

    /// Adds the new list actions to the list of actions to be executed last
    /// Requires the sequence to be yet not started.
    public void Add(List<GameAction> newActions)
    {
        if (actionState >= ActionState.Started)
        {
            throw new Exception("Adding new actions to sequences once it started is not supported currenly");
        }

        newActions.ForEach(a => actions.Add(a));
    }
	
	/// Starts to execute control actions by
	/// setting state to Started and setting up
	/// OnFinish event on the action.
	public override void Start()
	{
		base.Start();
		// An empty sequence finishes at once. The return keeps it from indexing actions[0].
		if(actions.Count==0)
		{
			Finish();
			return;
		}
		// The handler is attached before Start, so an action that finishes synchronously still
		// moves the sequence on.
		actions[0].OnFinish += NextAction;
		actions[0].Start();
	}
	
    /// Terminates all remaining actions
	/// and calls parent terminate routines.
	public override void Terminate ()
	{
		// Terminates the current action and also every action not yet started. The handler is
		// removed first so NextAction does not move on.
		for(int i=curActionPtr;i<actions.Count;i++)
		{
			actions[i].OnFinish-=NextAction;
            actions[i].Terminate();
		}

		base.Terminate ();
	}

    /// Pauses all actions in a list starting at current action
    public override void Pause()
    {
        for (int i = curActionPtr; i < actions.Count; i++)
        {
            actions[i].Pause();
        }
    }

    /// Resumes all actions in a list starting at current action
    public override void Resume()
    {
        for (int i = curActionPtr; i < actions.Count; i++)
        {
            actions[i].Resume();
        }
    }

    /// If an action finished, start the next one yet non-executed
	private void NextAction(GameAction prev)
	{
        // The handler is removed first so the finished action cannot advance the sequence a second
        // time.
        prev.OnFinish -= NextAction;
		if(actionState==ActionState.Terminated)
		{
			return; // May happen if terminated while underlying action finishes
		}
		
		curActionPtr++;
		if(curActionPtr==actions.Count)
		{
			Finish ();
		}
		else
		{
			// If the next action finishes inside its own Start, this recurses, so a long run of
			// instant actions deepens the stack.
			actions[curActionPtr].OnFinish+=NextAction;
			actions[curActionPtr].Start ();
		}
	}
}
