/*
 * Finishes on the first update where the predicate returns true.
 */
using System;
using UnityEngine;

public class ActionTrigger : GameAction
{
    private Func<bool> predicate;

    public ActionTrigger(Func<bool> predicate)
    {
        this.predicate = predicate;
    }

    private void Handle_Update()
    {
        if (predicate())
        {
            Finish();
        }
    }

    public override void Start()
    {
        base.Start();
        App.Instance().unityApplication.OnUpdate += Handle_Update;
        // Checking once right away lets a predicate that is already true finish without waiting
        // for an update.
        Handle_Update();
    }

    protected override void Release()
    {
        App.Instance().unityApplication.OnUpdate -= Handle_Update;
        base.Release();
    }
}
