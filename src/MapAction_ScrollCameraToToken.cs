/*
 * Moves the map camera to a token over a fixed time with smoothstep easing, on each app update,
 * starting from the camera's ground position at Start. It finishes when the time is up or the
 * token is destroyed. It registers itself in the view's action list.
 */
using UnityEngine;

public class MapAction_ScrollCameraToToken : GameAction 
{
	private MapContext ctx;
	
	private Token token;
	
	private MapCameraController camera;
	
	private float scrollingTimeSec;
	
	private Vector3 startCameraPosition;
	
	private float startTime;

	public MapAction_ScrollCameraToToken(MapContext ctx, Token token, float scrollingTimeSec)
	{
		this.ctx = ctx;
		this.scrollingTimeSec = scrollingTimeSec;
		this.token = token;
		// Subscribed at construction, so destroying the token finishes the action even before it
		// starts.
		token.OnDestroy += Finish;
	}
	
	protected override void Release ()
	{
		token.OnDestroy -= Finish;
		
		if(actionState == ActionState.Started)
		{
			// The update hook exists only after Start, so it is removed only in the Started state.
			ctx.app.unityApplication.OnUpdate -= Update;
		}		
		
		base.Release ();
	}
	
	public override void Start ()
	{
		base.Start ();
		
		camera = ctx.viewProcesses.Get<MapCameraController>();
		startCameraPosition = camera.GetGroundPosition();
		
		startTime = Time.time;
		ctx.app.unityApplication.OnUpdate += Update;
		
		ctx.viewActions.Add<MapAction_ScrollCameraToToken>(this);
	}
	
	private void Update()
	{
		float t = (Time.time - startTime) / scrollingTimeSec;
		// Without a camera, or before the context has started, the camera does not move, but time
		// still runs out.
		if (camera != null && ctx.started)
        {
            // The target is read every frame, so a moving token is followed. At t 0.5 the camera
            // is halfway, and SmoothStep clamps t so the final frame lands on the token.
            camera.TeleportCameraToPoint(Vector3.Lerp(startCameraPosition, token.position, Mathf.SmoothStep(0f, 1f, t)));
        }
	
		if(t>=1f)	Finish();
	}
}
