using UnityEngine;
using System.Collections;

/// <summary>
/// Influence that switches an actor to the whirlwind animation while it is active. Start sets the
/// move and idle animations and turns off random animations. Release restores them only if the
/// actor is still alive. It matches any other WhirlwindSatelite and does not stack.
/// </summary>
public class WhirlwindSatelite : ActorAction, IInfluence, IInfluenceSatelite
{
    public WhirlwindSatelite() : base(null) {}

    public Actor actor { get; set; }

    public override void Start()
    {
        base.Start();

        // actor must be assigned before Start, because it is dereferenced here.
        actor.GetState().moveAnimationName = "whirlwind";
        actor.GetState().idleAnimationName = "whirlwind";
        actor.GetState().playRandomAnimation = false;
    }

    protected override void Release()
    {
        if( actor.isAlive )
        {
            // Empty names are written back instead of the previous values.
            actor.GetState().moveAnimationName = string.Empty;
            actor.GetState().idleAnimationName = string.Empty;
            actor.GetState().playRandomAnimation = true;
        }

        base.Release();
    }

    public IInfluence MakeTheSame()
    {
        // The copy starts with actor unset.
        WhirlwindSatelite newInfluence = new WhirlwindSatelite();
        return newInfluence;
    }

    public bool IsTheSame( IInfluence influence )
    {
        return influence is WhirlwindSatelite;
    }

    public bool IsStackable
    {
        get
        {
            // Because it is not stackable, Stack is left empty.
            return false;
        }
    }

    public void Stack()
    {
    }
}
