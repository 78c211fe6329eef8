/*
 * Runs another action as a registered child and finishes when it finishes, so pause, resume and
 * terminate reach it through the base class.
 */
using UnityEngine;

internal class ActionWrap : GameAction
{
    private GameAction wrappedAction;
    public ActionWrap(GameAction wrappedAction)
    {
        this.wrappedAction = wrappedAction;
    }

    public override void Start()
    {
        AddChild(wrappedAction);
        wrappedAction.OnFinish += (e) => { Finish(); };
        wrappedAction.Start();
    }
}
