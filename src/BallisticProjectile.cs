/*
 * Moves a projectile toward its target along an arc. Horizontal motion heads straight at the
 * target in the XZ plane, while a vertical component rises and then falls. The height difference
 * between start and target is added in equal per-frame steps. Run records the planar distance,
 * flight time and elevation once at launch. UpdateVelocity and UpdatePosition, called each frame
 * by the base class, then use those launch values, so a target that moves after Run changes the
 * heading but not the timing of the climb.
 */
using UnityEngine;

public class BallisticProjectile : Projectile 
{
	protected float _halfWay;
	protected float _distance;
	protected float _elevation;
	protected float _curElevation;
    protected float _flightTime;
	
	public float trajectoryHeight = 1.0f;
	public bool followTraectoryOrientation = true;
	
	public override void Run()
	{
		if (_isRunning)
			return;
		
		base.Run();
		UpdateTarget();
        _distance = new Vector2(_targetPosition.x - _transform.position.x,
                                _targetPosition.z - _transform.position.z).magnitude;
		// Flight time is the planar distance divided by speed: a target 10 units away horizontally
		// at speed 5 gives 2 seconds, and UpdatePosition spreads the elevation over those 2
		// seconds.
		_flightTime = _distance / _speed;
		_halfWay = _distance * 0.5f;
		_elevation =_targetPosition.y - _transform.position.y;
	}
	
	protected override void UpdateVelocity()
	{
        var trajectory = _targetPosition - _transform.position;
        // reset height to have projectile distance on flat surface
        var trajectoryPlanar = new Vector2(trajectory.x, trajectory.z).normalized;
        // remaining distance
        var remaining = new Vector2(trajectory.x, trajectory.z).magnitude;
        // distance per frame
        var frameStep = _speed * Time.deltaTime;

        _curElevation = _elevation * (_distance - remaining) / _distance;
        
        var height = (_distance - remaining) / _distance;
        // Progress runs from 0 at launch to 1 at the target, so heightBias goes from +0.5 to -0.5.
        // The vertical part of the direction points up in the first half of the flight and down in
        // the second, scaled by trajectoryHeight; with 3 of 10 units covered, the bias is 0.2.
        var heightBias = 0.5f - height;
                
        // add height to trajectory
        _currentVelocityDirection = new Vector3(trajectoryPlanar.x, trajectoryHeight * heightBias, trajectoryPlanar.y);
        _currentVelocity = _currentVelocityDirection * frameStep;
        // Arrival uses twice the frame step, unlike the base class, so the flag is set once the
        // target is within two frames of travel.
        _hasReached = remaining < (2 * frameStep);
	}
	
	protected override void UpdatePosition()
	{
		var nextPos = _transform.position + _currentVelocity;
		// Adds this frame's share of the height difference, spread evenly over the flight time.
		nextPos.y += _elevation *Time.deltaTime / _flightTime;
        
		// Rotation is left as it is when this frame's velocity is zero, since LookRotation needs a
		// nonzero direction.
		if (followTraectoryOrientation)
            _transform.rotation = Mathf.Approximately(_currentVelocity.sqrMagnitude, 0f) ? 
                _transform.rotation : Quaternion.LookRotation((nextPos- _transform.position).normalized);

		_transform.position = nextPos;
	}
}
