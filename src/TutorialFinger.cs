/*
 * Tutorial pointer sprite parented to the UI camera. Positions come either in UI space or as 3D
 * points projected through camera3d's viewport into cameraUI, with z forced to 60 + zShift. Update
 * moves the finger toward its destination at moveSpeed units per real second. Within 10 units it
 * snaps, raises DestinationReached and starts a flash that pulses the material's _TintColor. It
 * uses real time, so Time.timeScale does not slow it; onPause freezes it.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(PackedSprite))]
public class TutorialFinger : MonoBehaviour
{
	#region public members
	public static Color	usualColour 		= new Color(0f, 0f, 0f, 0);
	public static Color highlightingColour	= new Color(0.2f, 0.2f, 0.2f, 0f);
	
	private static float flashTime 			= 0.3f;
	private static float maxSaturation 		= 1f;
	
	public static float moveSpeed 			= 750;
	
	[HideInInspector]
	public float	zShift;
	
	public event Action DestinationReached;
	public UnityEngine.GameObject circleTransform;
	
	[HideInInspector]
	public Camera camera3d;
	
	private Camera _uiCamera;
	
	public Camera cameraUI 
	{
		get 
		{ return _uiCamera; }
		set 
		{ 
			_uiCamera = value;
			// Setting the camera reparents the finger and resets it to the camera's origin.
			_transform.parent = _uiCamera.transform;
			_transform.localPosition = Vector3.zero;
		}
	}
	#endregion
	
	#region private members
	private Transform	_transform;
	
	private float		_flashTimeLeft;
	/// <summary>
	/// Holds the real time of the last Update and is the base of dt for both movement and flashing.
	/// </summary>
	private float		_flashTimeLast;
	
	private Vector3?	_destination;
	
	private Material	_material;
	
	[HideInInspector]
	public bool			onPause;
	
	#endregion
	
	#region public interface
	public void Set3dDestination(Vector3 destination3d)
	{
		_destination = MainToUICamera(destination3d);
	}	
	public void SetUIDestination(Vector3 destinationUI)
	{
		destinationUI.z = 60.0f + zShift;
		_destination = destinationUI;
	}
	
	public void Set3dPosition(Vector3 position3d)
	{
		_transform.localPosition = MainToUICamera(position3d);
	}	
	
	public void SetUIPosition(Vector3 uiPosition)
	{
		uiPosition.z = 60.0f + zShift;
		_transform.localPosition = uiPosition;
	}
	
	public void Flash()
	{
		_flashTimeLeft = flashTime;
		_flashTimeLast = Time.realtimeSinceStartup;
	}
	
	private bool _showTouch = true;
	public bool showTouch
	{
		get { return _showTouch; }
		set
		{
			if (_showTouch != value)
			{
				_showTouch = value;
				if (_showTouch)
				{
					UnityUtils.SetVisible(circleTransform, true);
				}
				else
				{
					UnityUtils.SetVisible(circleTransform, false);
				}
			}
		}
	}
	#endregion
	
	#region protected interface

	void Awake()
	{
		_transform = transform;
		_material = this.GetComponent<PackedSprite>().renderer.material;
	}
	
	void Start()
	{
	}
	
	void Update()
	{	
		if (onPause) return;
		
		var time = Time.realtimeSinceStartup;
		var dt = time - _flashTimeLast;
		_flashTimeLast = time;
		
		if (_destination != null)
		{
			var dislocation = _destination.Value - _transform.localPosition;
			// Direction times speed times dt. Example: dt 0.02 at speed 750 moves 15 units.
			// Zeroing z keeps the finger moving in its plane.
			var shift = dislocation.normalized * moveSpeed * dt;
			shift.z = 0.0f;
			_transform.localPosition += shift;
			
			// z is never moved, so the snap test relies on the position's z already equalling the
			// destination's, as the setters here ensure.
			if ((_transform.localPosition - _destination.Value).magnitude < 10.0f)
			{
				_transform.localPosition = _destination.Value;
				_destination = null;
				
				LangUtils.InvokeEvent(DestinationReached);
				
				Flash();
			}
		}
		
		if (_flashTimeLeft > 0)
		{
			_flashTimeLeft -= dt;
			
			// With t = _flashTimeLeft / flashTime falling from 1 to 0, the argument runs from -1
			// to 1. Saturation is about 0.54 at both ends and peaks at 1 halfway.
			float saturation = Mathf.Cos(-2 * (_flashTimeLeft/flashTime) + 1) * maxSaturation;
			
			Color newColour = new Color(saturation, saturation, saturation, 0);
			_material.SetColor("_TintColor", newColour);
			
			// When the time runs out, the tint is reset to black with zero alpha.
			if (_flashTimeLeft < 0)
			{
				_material.SetColor("_TintColor", new Color(0, 0, 0, 0));
			}
		}
	}

	#endregion

	private Vector3 MainToUICamera(Vector3 vector)
	{
		var normView = camera3d.WorldToViewportPoint(vector);
		
		// For points behind camera3d, the whole viewport vector is negated so that z becomes
		// positive before unprojecting.
		if (normView.z < 0.0f) normView = -normView;
		
		
		var result =  cameraUI.ViewportToWorldPoint(normView);
		result.z = 60.0f + zShift;
		return result;
	}
}
