/*
 * Grows a fog reveal circle at a fixed position linearly from 0 to the final radius over the given
 * time, driven by the app's per-frame update.
 */
using UnityEngine;

public class MapAction_RevealFog : GameAction
{
	private Vector3 _position;
	
	private float _targetRadius;
	
	private float _startTime;
	
	private float _revealTime;

	MapContext _ctx;

	public MapAction_RevealFog(MapContext ctx, Vector3 position, float finalRadius, float timeSec)
	{
		_ctx = ctx;
		_position = position;
		_targetRadius = finalRadius;
		// Negative times are made positive.
		_revealTime = Mathf.Abs(timeSec);
	}
	
	public override void Start ()
	{
		_ctx.app.unityApplication.OnUpdate += Update;
		_startTime = Time.time;
		base.Start ();
	}
	
	public void Update()
	{
		float deltaTime = Time.time - _startTime;
		
		// With a final radius of 2 over 1 second, half a second in posts radius 1. The action
		// finishes on the first frame where t exceeds 1, so the last posted radius comes from a
		// frame with t at most 1.
		float t = deltaTime/_revealTime;
		
		if(t>1f)
		{
			Finish();
			return;
		}
		
		_ctx.fogOfWar.PostCircleBounded(_position, t * _targetRadius);
	}

	protected override void Release ()
	{
		// Unhooks the update so it stops running after the action ends.
		_ctx.app.unityApplication.OnUpdate -= Update;
		base.Release ();
	}
}
