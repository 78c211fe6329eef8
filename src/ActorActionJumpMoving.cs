/*
 * Moves the actor along an arc to a target, frame by frame. Start measures the horizontal
 * distance, the flight time and the height difference. On each update, UpdateVelocity sets a step
 * toward the target whose vertical share goes from positive to negative over the flight.
 * UpdatePosition then applies that step and adds an even share of the height difference. Release
 * snaps the height to the target's.
 */
using UnityEngine;

/// <summary>
/// Jump the actor from current position to the given position and result
/// the actor's movement. The jump trajectory can be defined by curvature.
/// So the trajectory visualization will look like an arc section which curvature 
/// maximum can be configured.
/// </summary>
public class ActorActionJumpMoving : ActorAction
{
	private Actor			_actor;
	private Vector3 		_targetPosition;
	
	private float			_speed;
	private float			_trajectoryHeight;
	
	private float			_distance;
	private float			_elevation;
	private float			_curElevation;
	private float			_flightTime;
	
	private Vector3			_currentVelocityDirection;
	private Vector3			_currentVelocity;
	private bool			_hasReached;
	
	public ActorActionJumpMoving(ActorsResolver resolver,
								 Actor actor, 
								 Vector2 position,
	                             float speed,
	                             float trajectoryHeight) : base(resolver)
	{
		_actor 				= actor;
		_speed 	   			= speed;
		_trajectoryHeight  	= trajectoryHeight;
		
		// The view turns the 2D target into a world position, which supplies its height.
		_targetPosition = _actor.GetView().GetPositionByPosition2D(position);
	}
	
	public override void Start()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		base.Start();
		
		_distance = new Vector2(_targetPosition.x - _actor.GetView().position.x, _targetPosition.z - _actor.GetView().position.z).magnitude;
		_flightTime = _distance / _speed;
		_elevation = _targetPosition.y - _actor.GetView().position.y;
		
		_resolver.events.OnUpdate += Handle_Update;
	}
	
	private void Handle_Update()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		this.UpdateVelocity();
		this.UpdatePosition();
		
		if(_hasReached)
		{
			this.Finish();
		}
	}
	
	protected override void Release()
	{
		if(actionState == ActionState.Started)
		{
			_resolver.events.OnUpdate -= Handle_Update;

			var toPos = _actor.GetView().position;
			
			// The per-frame arc does not land exactly, so only the height is set to the target's;
			// x and z stay where the last step left them.
			_actor.GetView().position = new Vector3(toPos.x, _targetPosition.y, toPos.z);
		}
	}
	
	private void UpdateVelocity()
	{
		var toTarPos = _targetPosition - _actor.GetView().position;
		var direction2d = new Vector2(toTarPos.x, toTarPos.z).normalized;
		var curDistance = new Vector2(toTarPos.x, toTarPos.z).magnitude;
		
		// Horizontal step length for this frame; with speed 15 and a 0.02 s frame it is 0.3.
		var vel = _speed * Time.deltaTime;
		
		_curElevation = _elevation * (_distance - curDistance) / _distance;
		
		var ratio = (_distance - curDistance) / _distance;
		// The progress ratio runs from 0 to 1, so midRatio runs from 0.5 to -0.5: the actor rises
		// in the first half of the flight and falls in the second. A height of 0.2 gives 0.03 up
		// on the first 0.3 step.
		var midRatio = 0.5f - ratio;
		
		_currentVelocityDirection = new Vector3(direction2d.x, _trajectoryHeight * midRatio, direction2d.y);

		_currentVelocity = _currentVelocityDirection * vel;

		// Counts as reached when less than two steps remain; the step is still applied before
		// Handle_Update finishes.
		_hasReached = curDistance < 2.0f * vel;
	}
	
	private void UpdatePosition()
	{
		var pos = _actor.GetView().position + _currentVelocity;
		// Adds the height difference evenly over the flight time, on top of the arc.
		pos.y += _elevation * Time.deltaTime / _flightTime;
		
		_actor.GetView().position = pos;
	}
}
