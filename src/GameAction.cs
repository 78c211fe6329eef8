using System;
using System.Collections.Generic;

/// <summary>
/// State of a game action (command).
/// Numbering starts at 1, so default(ActionState) matches no named state.
/// </summary>
public enum ActionState
{
    /// <summary>
    /// The order of these values matters: callers compare states with &lt; and &gt;=, and
    /// Terminated sorts before Finished.
    /// </summary>
    Created = 1,
    Started = 2,
    Terminated = 3,
    Finished = 4
}

/// <summary>
/// A command made as a part of game script. Responsible for animating objects on screen
/// e.g. moving them and such, as well as triggering any other things programmed
/// in the game.
/// </summary>
public abstract class GameAction
{
    private ActionState _state = ActionState.Created;

    protected List<GameAction> _childActions = new List<GameAction>();

    protected GameAction()
    {
    }

    /// <summary>
    /// Called, when a command finishes its operations, so the next one
    /// may be started.
    /// </summary>
    public event Action<GameAction> OnFinish;

    /// <summary>
    /// Called, when a command that have been terminated is finishing.
    /// </summary>
    public event Action<GameAction> OnTerminate;

    /// <summary>
    /// Gets the state of the command.
    /// </summary>
    public ActionState actionState
    {
        get { return _state; }
        private set { _state = value; }
    }

    /// <summary>
    /// Executed, when a command starts its operations.
    /// </summary>
    public virtual void Start()
    {
        // Any action can start only once; a second Start throws, even after it has finished.
        if (_state >= ActionState.Started)
        {
            throw new Exception(string.Format("Action '{0}' has been yet started.", GetType().Name));
        }
        _state = ActionState.Started;
    }

    /// <summary>
    /// Pauses the command. Executed, as a first step of pause procedure, for all
    /// commands in the game.
    /// </summary>
    public virtual void Pause()
    {
        foreach (GameAction action in _childActions)
        {
            action.Pause();
        }
    }

    /// <summary>
    /// Resumes the command if it was previously paused.
    /// </summary>
    public virtual void Resume()
    {
        foreach (GameAction action in _childActions)
        {
            action.Resume();
        }
    }

    /// <summary>
    /// Stops the command by any means available and releases any system resources that
    /// may have been allocated by it. Removes any eventhandlers added to it after running
    /// the command.
    /// </summary>
    public virtual void Terminate()
    {
        foreach (GameAction action in _childActions)
        {
            // Skips children that are already terminated or finished, because Terminated and
            // Finished sort above Started.
            if (action._state <= ActionState.Started)
            {
                action.Terminate();
            }
        }
        // Release runs while the state is still Started; subclasses rely on that to know they must
        // unsubscribe.
        Release();
        _state = ActionState.Terminated;
        LangUtils.InvokeEvent(OnTerminate, this);
    }

    /// <summary>
    /// Finishes action gracefully.
    /// </summary>
    protected void Finish(GameAction action)
    {
        // Release runs before the state changes and before OnFinish, so listeners see this action
        // already cleaned up.
        Release();
        _state = ActionState.Finished;
        LangUtils.InvokeEvent(OnFinish, this);
    }

    /// <summary>
    /// Finishes action.
    /// </summary>
    protected void Finish()
    {
        Finish(null);
    }

    /// <summary>
    /// Overridden to remove update handlers. It is called from both Finish and Terminate.
    /// </summary>
    protected virtual void Release()
    {
    }

    protected void AddChild(GameAction child)
    {
        _childActions.Add(child);
    }
}
