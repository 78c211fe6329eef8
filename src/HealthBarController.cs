/*
 * Keeps a health bar over a world target in UI camera space and fades it out after a value
 * changes. In every LateUpdate, UpdateColor advances a timer and turns it into alpha, and
 * UpdatePosition projects target plus offset from the main camera into the UI camera and clamps it
 * to the constraints. UpdatePosition does nothing until SetCameras has supplied both cameras.
 * OnActivate stores the bar's base size, which SetScale multiplies, and the forcing mode overrides
 * the fade timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthBarController : CachedMonoBehaviour
{
	[System.Serializable]	
	public class Constraints
	{
		public bool bStickToTheTop = true;
		public bool bStickToTheBottom = true;
		public bool bStickToTheRight = false;
		public bool bStickToTheLeft = false;
		
		public bool bRecalcLimits = true;
		
		public float topLimit = 100;
		public float bottomLimit = 0;
		public float leftLimit = 0;
		public float rightLimit = 100;
	}
	
	public Constraints constraints;
	
	public Transform target;
	public Vector3 offset;
	
	public float stayTime = 2f;
	public float hideTime = 1f;
	/// <summary>
	/// A bar at or below this fraction is held fully visible, unless FORCE_HIDE is set.
	/// </summary>
	public float notHidingPercent = 0.99f;
	public UIProgressBar bar;
	
	/// <summary>
	/// _time counts seconds since the bar was last shown. Once it reaches _totalTime (stayTime +
	/// hideTime), the bar is invisible.
	/// </summary>
	private float _time, _totalTime;
	
	private Vector3 _cachedPosition;
	private Transform _transform;
	
	private List<SpriteRoot> _components = new List<SpriteRoot>();
	
	private Color _color = Color.white;
	
	private float _scaleFactor;
	private float _originalWidth;
	private float _originalHeight;
	private Camera _uiCamera;
	private Camera _mainCamera;
	
	private HealthBar.ForcingMode _forcingMode = HealthBar.ForcingMode.DONT_FORCE;
	
	void Awake()
	{
	   _transform = transform;
	   		
		// Sprites are collected only once, here; sprites added later are not recoloured by
		// SetColour.
		SpriteRoot[] sprites = GetComponentsInChildren<SpriteRoot>();
		foreach (SpriteRoot sprite in sprites)
		{  
			_components.Add(sprite);
		}
	}
	

	private void SetColour(Color colour)
	{
		foreach (SpriteRoot component in _components)
		{
			component.SetColor(colour);
		}	
	}
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		// The base size is taken again on every activation. SetScale always multiplies this stored
		// size, so repeated calls don't compound: width 100 with SetScale(0.5) gives 50 however
		// many times it is called.
		_originalWidth = bar.width;
		_originalHeight = bar.height;
		
		bar.Value = 1;
		
		_totalTime = stayTime + hideTime;
		// Starting the timer at the end makes the bar begin fully transparent.
		_time = _totalTime;
	}
	
	public void SetScale(float scaleFactor)
	{
		_scaleFactor = scaleFactor;
		
		bar.width = _originalWidth * _scaleFactor;
		bar.height = _originalHeight * _scaleFactor;
		
		if(constraints.bRecalcLimits)
		{
		  RecalcLimits();
		}
	}
	
	
	private void RecalcLimits()
	{
	  if(_uiCamera == null || bar == null)
	  {
	     return;
	  }
	  
	  // For example, an orthographicSize of 5 and a bar height of 1 give limits of 4.5 and -4.5.
	  // An aspect of 1.5 and a width of 2 give 6.5 and -6.5.
	  constraints.topLimit = _uiCamera.orthographicSize - bar.height / 2;
	  constraints.bottomLimit = -constraints.topLimit;
	  constraints.rightLimit = _uiCamera.orthographicSize * _uiCamera.aspect - bar.width / 2;
	  constraints.leftLimit = -constraints.rightLimit;
      
	}
	
	public void SetCameras(Camera main, Camera ui)
	{
	   _mainCamera = main;
	   _uiCamera = ui; 	   

	   if(constraints.bRecalcLimits)
	   {
	      RecalcLimits();
	   }
	   
	   UpdatePosition();
	}
	
	/// <summary>
	/// Sets the value of the HealthBar. If passed value != last value, HealthBar
	/// wakes up and shows itself for the stayTime. Then it hides itself using standard
	/// behaviour: color.a = 1 - (T - stayTime) / hideTime, 
	/// where T is a time from the start stayTime.
	/// </summary>
	public void SetValue(float value)
	{
	    // Any changed value restarts the visible period, unless FORCE_HIDE is set. The comparison
	    // uses the unclamped value.
	    if(value != bar.Value && (_forcingMode != HealthBar.ForcingMode.FORCE_HIDE))
	    {
	      _time = 0f;
	    }
	    
	    bar.Value = Mathf.Clamp01(value);
	}

	/// <summary>
	/// Any mode is stored, DONT_FORCE included. SetValue and UpdateColor read it every frame.
	/// </summary>
	public void ForceShow(HealthBar.ForcingMode mode)
	{
	   _forcingMode = mode;	  
	}

	/// <summary>
	/// Prepares or hides the HealthBar.
	/// </summary>
	protected void Reset()
	{
		_color.a = 0;
		_time = _totalTime;
		SetValue(1);
		SetColour(_color);
	}
	
	/// <summary>
	/// Sets up a color of the HealthBar.
	/// </summary>
	protected void UpdateColor()
	{
		_time += Time.deltaTime;
		
		// && binds tighter than ||. The timer is held at 0, which means full alpha, when the bar
		// is low and not force-hidden, or whenever FORCE_SHOW is set.
		if(bar.Value <= notHidingPercent && _forcingMode != HealthBar.ForcingMode.FORCE_HIDE || _forcingMode == HealthBar.ForcingMode.FORCE_SHOW)
		{
		    _time = 0;
		}
		
		if(_forcingMode == HealthBar.ForcingMode.FORCE_HIDE)
		{
		    _time = _totalTime;
		}
		
		// With stayTime 2 and hideTime 1: at _time 1 the alpha is 1, at 2.5 it is 1 - 0.5/1 = 0.5,
		// and from 3 on it is 0.
		_color.a = (_time >= _totalTime) ? 0 : (_time < stayTime) ? 1 : 1 - (_time - stayTime) / hideTime;
		SetColour(_color);
	}
	
	/// <summary>
	/// Recalculates a position of the vector from screen space of _mainCamera
	/// to screen space of _uiCamera.
	/// </summary>
	/// <returns>
	/// An recalculated position of the vector from screen space of _mainCamera
	/// to screen space of _uiCamera.
	/// </returns>
	protected virtual Vector3 MainToUICamera(Vector3 vector)
	{
		Vector3 worldPos = _mainCamera.WorldToViewportPoint(vector);
		// Points behind the main camera get a negative viewport z. The whole vector is negated, so
		// z turns positive before it is converted for the UI camera.
		if (worldPos.z < 0) 
		{
			worldPos = -worldPos;
		}
		
		return _uiCamera.ViewportToWorldPoint(worldPos);
	}
	
	protected void ConstraintPosition(ref Vector3 pos)
	{
	  pos.y = ((constraints.bStickToTheTop) && (pos.y > constraints.topLimit)) ? constraints.topLimit : pos.y;
	  pos.y = ((constraints.bStickToTheBottom) && (pos.y < constraints.bottomLimit)) ? constraints.bottomLimit : pos.y;
	  pos.x = ((constraints.bStickToTheLeft) && (pos.x < constraints.leftLimit)) ? constraints.leftLimit : pos.x;
	  pos.x = ((constraints.bStickToTheRight) && (pos.x > constraints.rightLimit)) ? constraints.rightLimit : pos.x;
	}	
	
	private void UpdatePosition()
	{
		if(_mainCamera == null || _uiCamera == null)
		{
		  return;
		}
		
		Vector3 position = MainToUICamera(target.position + offset);
		
		// An unchanged projection skips clamping and the transform write. _cachedPosition holds
		// the value from before clamping.
		if (position == _cachedPosition)
		{
			return;
		}
		
		_cachedPosition = position;
		
		ConstraintPosition(ref position);
		
		// The bar's z is set to the UI camera's z plus 60, whatever the projected depth was.
		position.z = _uiCamera.transform.position.z + 60;
		_transform.position = position;
	}
	
	private void LateUpdate()
	{
		// The colour is updated before the position, so both reflect the same frame.
		UpdateColor();
		UpdatePosition();
	}
}
