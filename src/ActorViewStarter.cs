using System;

// Using frame-ticks we're doing some form of postponed initialization, so all scrambled
// updates when creating character are done earlier.
public class ActorViewStarter : ActionWait1Frame
{
    private Actor _actor;
    public Action<Actor> OnActorViewStarted;

    public ActorViewStarter(Actor actor)
    {
        _actor = actor;
    }

    protected override void Release()
    {
        LangUtils.InvokeEvent(OnActorViewStarted, _actor);
        OnActorViewStarted = null;

        base.Release();
    }

}
