/*
 * Keeps a single running hero order. A new order terminates the running sequence, then wraps the
 * action in a fresh sequence. If the hero is off screen, the sequence first scrolls the camera to
 * the hero and locks it on. Its final call clears the running flag and teleports the camera to its
 * own ground point, which ends the follow.
 */
using UnityEngine;

public class MapOrdersResolver : GameProcess {

    enum ResolverState {
        RunningMainAction = 1 << 0
    }

    MapContext ctx;

    ActionSequence currentAction;
    FlagsWrapper<ResolverState> state = new FlagsWrapper<ResolverState>();

    public MapOrdersResolver(MapContext mapContext) {
        this.ctx = mapContext;
    }

    /// <summary>
    /// Gap between the token edges: center distance minus both radii, floored at zero. Example:
    /// centers 5 apart with radii 1 and 1.5 gives 2.5.
    /// </summary>
    public float GetInteractionDistance(Token entityToken) {
        Token heroToken = ctx.heroToken;
        return Mathf.Clamp((heroToken.position - entityToken.position).magnitude - heroToken.GetRadius() - entityToken.GetRadius(), 0, float.PositiveInfinity);
    }

    public void ChangeCurrentHeroOrderBy(GameAction newAction, bool shouldNotScrollCamera) {
        if (state.Has(ResolverState.RunningMainAction)) {
            currentAction.Terminate();
        }

        currentAction = new ActionSequence();

        // Computed once and captured by the final call, so the closing teleport runs only when the
        // scroll steps were added.
        bool shouldScrollCamera = !ctx.IsHeroOnScreen() && !shouldNotScrollCamera;
        if (shouldScrollCamera) {
            currentAction.Add(new MapAction_ScrollCameraToToken(ctx, ctx.heroToken, 0.5f));
            currentAction.Add(new MapAction_LockCameraOnToken(ctx, ctx.heroToken));
        }
        currentAction.Add(newAction);
        currentAction.Add(new ActionCall(() => {
            state.Reset(ResolverState.RunningMainAction);
            if (shouldScrollCamera) {
                MapCameraController mapCameraController = ctx.viewProcesses.Get<MapCameraController>();
                mapCameraController.TeleportCameraToPoint(mapCameraController.GetGroundPosition());
            }
        }));
        // Set before Start so that a sequence which finishes inside Start can still clear the flag
        // in its final call.
        state.Set(ResolverState.RunningMainAction);
        currentAction.Start();
    }

    public void ChangeCurrentHeroOrderBy(GameAction newAction) {
        ChangeCurrentHeroOrderBy(newAction, false);
    }

    protected override void Release() {
        if (actionState == ActionState.Started && state.Has(ResolverState.RunningMainAction)) {
            currentAction.Terminate();
        }
        base.Release();
    }
}
