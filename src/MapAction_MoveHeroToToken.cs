/*
 * Moves the hero to a target token by running MapAction_MoveHeroToPoint in a child sequence and
 * finishing when it ends. It finishes at once if the hero already stands exactly on the token. It
 * also finishes when the token is destroyed, through an OnDestroy subscription made in the
 * constructor and removed in Release.
 */
using UnityEngine;

public class MapAction_MoveHeroToToken : GameAction
{
    private MapContext ctx;
    private Token targetToken;

    public MapAction_MoveHeroToToken(MapContext ctx, Token targetToken)
    {
        this.ctx = ctx;
        this.targetToken = targetToken;
        targetToken.OnDestroy += Finish;
    }

    protected override void Release()
    {
        targetToken.OnDestroy -= Finish;
        base.Release();
    }

    public override void Start()
    {
        base.Start();

        Vector3 dirVec = targetToken.position - ctx.heroToken.position;

        float distance = dirVec.magnitude;

        // CompareTo(0f) == 0 means exactly zero; any tiny offset still starts a move.
        if (distance.CompareTo(0f) == 0)
        {
            Finish();
        }
        else
        {
            GameAction moveHeroAction = new ActionSequence(new MapAction_MoveHeroToPoint(ctx, targetToken.position));
            moveHeroAction.OnFinish += (a) =>
            {
                Finish();
            };

            AddChild(moveHeroAction);
            moveHeroAction.Start();
        }
    }
}
