/*
 * Evaluates a predicate when started, runs the matching action as a child, and finishes when that
 * action finishes.
 */
using System;

internal class ActionConditional : GameAction
{
    private Func<bool> predicate;
    private GameAction trueAction;
    private GameAction falseAction;

    public ActionConditional(Func<bool> predicate, GameAction trueAction, GameAction falseAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
        this.falseAction = falseAction;
    }

    /// <summary>
    /// Leaves falseAction null, so a false predicate makes the action finish at once.
    /// </summary>
    public ActionConditional(Func<bool> predicate, GameAction trueAction)
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
    }

    public override void Start()
    {
        base.Start();
        GameAction actionToRun = predicate() ? trueAction : falseAction;

        if (null != actionToRun)
        {
            actionToRun.OnFinish += (e) => { Finish(); };
            // Registering the chosen action as a child lets the base class's Pause, Resume and
            // Terminate reach it.
            AddChild(actionToRun);
            actionToRun.Start();
        }
        else
        {
            Finish();
        }
    }
}
