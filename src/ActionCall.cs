/*
 * Runs a delegate once when started, then finishes at once in the same call.
 */
using System;

public class ActionCall : GameAction
{
    System.Action toCall;
    public ActionCall(System.Action toCall)
    {
        this.toCall = toCall;
    }

    public override void Start()
    {
        base.Start();
        LangUtils.InvokeEvent(toCall);
        Finish();
    }
}
