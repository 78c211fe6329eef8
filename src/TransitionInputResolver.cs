/*
 * Turns screen taps into treasure-token taps. Start subscribes to application input, and Release
 * unsubscribes only if Start ran. Input begins locked, so taps are ignored until UnlockInput and
 * again after LockInput.
 */
using UnityEngine;

public class TransitionInputResolver : GameProcess
{
    private DungeonContext ctx;
    private bool bLocked = true;

    public TransitionInputResolver(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        ctx.app.inputAdapter.OnAppInput += Handle_AppInput;
    }

    private void Handle_AppInput(AppInput evt)
    {
        if (bLocked)
            return;

        // Taps are dropped while the time scale is at or below 0.01, so nothing is handled while
        // the game is effectively paused.
        if (evt is TouchDown && Time.timeScale > 0.01f)
        {
            // A ray from the main camera through the touch point is tested against every token,
            // and a hit starts a token-tap action immediately.
            Ray ray = ctx.processes.Get<DungeonCameraController>().mainCamera.ScreenPointToRay((evt as TouchDown).Position);
            TokenRaycasting.RaycastResult result = TokenRaycasting.RaycastTokenByScreenPoint(ctx.filter_allTokens.Get(), ray);

            if (result.hasHit)
                new DungeonAction_HandleTreasureTokenTap(ctx, result.token).Start();
        }
    }

    public void LockInput()
    {
        bLocked = true;
    }

    public void UnlockInput()
    {
        bLocked = false;
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
            ctx.app.inputAdapter.OnAppInput -= Handle_AppInput;

        base.Release();
    }
}
