/*
 * Invokes a delegate when started and again on every application update until terminated, since
 * this class never calls Finish itself.
 */
using System;
using UnityEngine;

public class ActionCallUpdate : GameAction
{
    System.Action toCall;
    public ActionCallUpdate(System.Action toCall)
    {
        this.toCall = toCall;
    }

    private void Handle_Update()
    {
        LangUtils.InvokeEvent(toCall);
    }

    public override void Start()
    {
        App.Instance().unityApplication.OnUpdate += Handle_Update;
        base.Start();
        LangUtils.InvokeEvent(toCall);
    }


    protected override void Release()
    {
        // Removing the handler here stops the per-update calls once the action is released.
        App.Instance().unityApplication.OnUpdate -= Handle_Update;
        base.Release();
    }

}
