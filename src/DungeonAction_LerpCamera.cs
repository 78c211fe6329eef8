/*
 * Moves the dungeon camera from one pose to another over a fixed time. Start resets the countdown,
 * fetches the camera controller and hooks Update into the application's per-frame event. Each
 * Update then blends position and rotation, and Release unhooks Update again.
 */
using UnityEngine;

public class DungeonAction_LerpCamera : GameAction
{
	private DungeonContext _ctx;
    private Vector3 _fromPosition;
    private Quaternion _fromRotation;
    private Vector3 _toPosition;
    private Quaternion _toRotation;
    
    private float _lerpTime;
    private float _curTime;

    private DungeonCameraController _camera;
    
	public DungeonAction_LerpCamera(DungeonContext ctx, Vector3 fromPosition, 
                    Quaternion fromRotation, Vector3 toPosition, Quaternion toRotation, float lerpTime
	                               ) 
	{
		_ctx = ctx;
        _fromPosition = fromPosition;
        _fromRotation = fromRotation;
        _toPosition = toPosition;
        _toRotation = toRotation;
        _lerpTime = lerpTime;
	}
	
    public override void Start()
    {
        base.Start();
        _curTime = _lerpTime;
        _camera = _ctx.processes.Get<DungeonCameraController>();
        App.Instance().unityApplication.OnUpdate += Update;
    }
    
    protected override void Release()
    {
        if (actionState == ActionState.Started)
            App.Instance().unityApplication.OnUpdate -= Update;

        base.Release();
    }
    
    public void Update()
    {
        _curTime -= Time.deltaTime;
        if (_curTime < 0)
        {
            Finish();
        }

        // The countdown maps to t = 1 - remaining/total: with lerpTime 2 and 0.5 s elapsed,
        // remaining is 1.5 and t is 0.25. On the overshoot frame t exceeds 1, but Vector3.Lerp and
        // Quaternion.Lerp clamp it, so the camera lands exactly on the target pose.
        float t = 1 - _curTime/_lerpTime;


        _camera.SetCameraLocation((Vector3.Lerp(_fromPosition, _toPosition, t)),
                                   (Quaternion.Lerp(_fromRotation, _toRotation, t))); 
    }
    
  
}
