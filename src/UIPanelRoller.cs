/*
 * Slides a panel between its scene position and a point rollDistance away from it, timed by real
 * time so it still moves when game time is scaled. Start records the scene position and parks the
 * panel at z -1000. RollOn or RollOff then store the callback and start time, and Update moves the
 * panel each frame and fires the callback once rollTime has passed.
 */
using System;
using UnityEngine;

/// <summary>
/// UI panels roller component
/// Rolls component in and off its own screen position
/// </summary>
public class UIPanelRoller : MonoBehaviour
{
    public enum Placement
    {
    	ScreenLeft,
    	ScreenRight,
    	ScreenTop,
    	ScreenBottom
    }
    
    private enum RollDirection
    {
    	On = 1,
    	Off = -1
    }

    #region Data
    public Placement placement;
    
    public float rollDistance = 100;
    public float rollTime = 0.5f;
    
    private bool _isRolling = false;
    private RollDirection _rollDirection;
    private Vector3 _rollOriginPosition, _rollOffPosition, _rollOnPosition;
    private System.Action _finishHandler;
    private float _startTime;
	private Transform _transform;
    #endregion
	
	private void Start()
	{
		_transform = GetComponent<Transform>();
		// The origin must be read before the panel is moved away, because both roll endpoints are
		// derived from it.
		_rollOriginPosition = _transform.position;
		_transform.position = new Vector3(0, 0, -1000);
		CaculateTransitionVectors();
	}

	public void RollOn(System.Action finishHandler)
	{
		Roll(finishHandler, RollDirection.On);
	}
	
	public void RollOff(System.Action finishHandler)
	{
		Roll(finishHandler, RollDirection.Off);
	}

	private void Roll(System.Action finishHandler, RollDirection direction)
	{
		_finishHandler = finishHandler;
		_rollDirection = direction;
		_isRolling = true;
		_startTime = Time.realtimeSinceStartup;
	}

	public void Update()
	{
		if (_isRolling)
		{
			// With rollTime 0.5 and 0.25 elapsed, t is 0.5 and the panel sits halfway in either
			// direction. A roll started mid-way begins at its own direction's start point, not at
			// the current position.
			float t = ((Time.realtimeSinceStartup - _startTime) / rollTime);
			float a = (_rollDirection == RollDirection.On) ? t : (1.0f - t);
			a = Mathf.Clamp01(a);
			_transform.position = Vector3.Lerp(_rollOffPosition, _rollOnPosition, a);
			if (t >= 1.0f)
			{
				_isRolling = false;
				LangUtils.InvokeEvent(_finishHandler);
			}
		}
	}

	/// <summary>
	/// Public so the endpoints can be rebuilt after placement or rollDistance change. ScreenLeft
	/// with rollDistance 100 puts the on position at origin + (100, 0).
	/// </summary>
	public void CaculateTransitionVectors()
	{
		Vector3 shift = Vector3.zero;
		switch (placement)
		{
			case Placement.ScreenTop:
	    		shift = new Vector3(0, -rollDistance);
				break;
			case Placement.ScreenBottom:
	    		shift = new Vector3(0, rollDistance);
				break;
			case Placement.ScreenLeft:
	    		shift = new Vector3(rollDistance, 0);
				break;
			case Placement.ScreenRight:
	    		shift = new Vector3(-rollDistance, 0);
				break;
		}
		_rollOffPosition = _rollOriginPosition;
		_rollOnPosition = _rollOriginPosition + shift;
	}
}
