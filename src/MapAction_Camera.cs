using UnityEngine;
using Zenmetor.Localization;

/** GameAction responsible for forcing a lock on a MapNodeToken */
public class MapAction_ForcedLockOnToken : GameAction
{
    /** Ctr - takes a map Context and the to-be targeted MapNodeToken */
    public MapAction_ForcedLockOnToken(MapContext ctx, Token token)
    {
        _ctx = ctx;
        _token = token;
    }

    /** Runs the action of forcing the locking onto the MapNodeToken */
    public override void Start()
    {
        base.Start();

        MapCameraController controller = _ctx.viewProcesses.Get<MapCameraController>();
        if(controller == null)
        {
            Finish();
            return;
        }

        // Finishes in the same call, whether or not a controller was found.
        controller.LockCameraOnTokenForced(_token);

        Finish();
    }

    MapContext _ctx;
    Token _token;
}
/** Game action which points the camera to the location of a specific MapNodeToken */
public class MapAction_LockCameraOnToken : GameAction
{
    /** Map context maintaining the GameObject associated with the controlling the camera */
    private MapContext ctx;
    /** Map token the camera is being pointed towards */
    private Token token;

    /** Ctr - parameterized by MapContext and MapNodeToken */
    public MapAction_LockCameraOnToken(MapContext ctx, Token token)
    {
        this.ctx = ctx;
        this.token = token;
        // A destroyed token finishes the action early, and Release removes the handler so the
        // token holds no reference to it.
        token.OnDestroy += Finish;
    }

    /** Launches the locking of the camera */
    public override void Start()
    {
        // Skips an action already past Started, for example one finished by token destruction
        // before it started.
        if(actionState > ActionState.Started)
            return;

        base.Start();
        
        // Unlike the forced variant, there is no null check on the controller.
        MapCameraController controller = ctx.viewProcesses.Get<MapCameraController>();
        controller.LockCameraOnToken(token);
        Finish();
    }

    protected override void Release()
    {
        token.OnDestroy -= Finish;
        base.Release();
    }
}
