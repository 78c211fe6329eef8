/*
 * Animates one floating text label that grows, fades and drifts over a fixed lifetime and then
 * reports that it is done. Awake caches the transform and its starting scale, and OnEnable resets
 * the age so a re-enabled label starts over. SetStyle applies colour, scale, velocity, shadow and
 * timings together. The owner calls Tick each frame: UpdateAge eases, fades and moves the label,
 * and OnFinish fires once the age reaches _activeTime.
 */
using System;
using UnityEngine;

public class UIFloating : MonoBehaviour
{
	public SpriteText                              _shadowTextObject;
	public SpriteText                              title;
	protected Transform                            _transform;
	
	// time constants
	protected float                                _activeTime             = 3.0f;
	public float                                   startEffectDuration     = 1.0f;
	protected float                                _fadingStartTime        = 1.0f;
	
	// times
	protected float                                _age;
	
	// colour
	public Color                                   shadowColor = new Color(0, 0, 0, 0.7f);
	protected Color                                _mainColor  = Color.white;
	
	// Easing
	protected float                                _currentScale;
	public  float                                  startEffectStrength = 1.0f;
	protected Vector3                              _velocity;
	protected Vector3                              _baseScale;
	protected bool                                 _useShadow;
	
	//	events
	public event Action<UIFloating> OnFinish;

	public string captionText {
		get {
			return title.Text;
		}
		set {
			title.Text = value;
			if (_shadowTextObject != null) {
				_shadowTextObject.Text = value;
			}
		}
	}
	
	public Vector3 velocity {
		get {
			return _velocity;
		}
		set {
			_velocity = value;
		}
	}
	
	public bool hasFinished {
		get {
			return _age >= _activeTime;
		}
	}
	
	public Vector3 position {
		get {
			return _transform.position; 
		}
		set {
			_transform.position = value; 
		}
	}
	
	public float scale {
		get {
			return _currentScale;
		}
		set {
			_currentScale = value;
			// Scale multiplies the scale captured in Awake, so 2 means twice the prefab's size.
			_transform.localScale = _baseScale * _currentScale;
		}
	}

	public virtual Color color {
		get {
			return _mainColor;
		}
		set {
			_mainColor = value;
			title.SetColor(value);
		}
	}
	
	public GameObject gameObject {
		get {
			return base.gameObject;
		}
	}
	
	public bool useShadowedText {
		get {
			return _useShadow;
		}
		set {
			_useShadow = value;
			if (_shadowTextObject != null) {
				_shadowTextObject.renderer.enabled = value;
			}
		}
	}
	
	protected virtual void Awake() {
		// The empty handler keeps OnFinish from being null, so Finish can raise it with no
		// listeners attached.
		OnFinish += DefaultOnFinishHandler;
		_transform = transform;
		_baseScale = _transform.localScale;
	}
	
	void OnEnable() {
		// Age starts from zero on each enable, so a reused label replays its full animation.
		_age = 0;
	}
	
	//	---------------------------------------------------------
	
	public void SetTimes(float activeTime, float fadingTime) {
		_activeTime = activeTime;
		_fadingStartTime = fadingTime;
	}
	
	public void SetStyle(UIFloatingManager.Style style) {
		color = style.color;
		scale = style.scale;
		velocity = style.velocity;
		useShadowedText = style.useShadow;
		SetTimes(style.timeActive, style.fadingStartTime);
	}
	
	//	----------------------------------------------------------
		
	protected virtual void UpdateAge(float deltaTime) {
		_age = _age + deltaTime;
		Color color;
		
		// easing
		if (_age < startEffectDuration) {
			// The pulse rises and falls once over startEffectDuration: with duration 1 and
			// strength 1, at age 0.5 sin(π/2)=1, so scale becomes base*(scale+1) and the colour
			// turns fully white.
			float scaleEase = startEffectStrength * Mathf.Sin((_age / startEffectDuration) * Mathf.PI);
			_transform.localScale = _baseScale * (_currentScale + scaleEase);
			color = Color.Lerp(_mainColor, Color.white, scaleEase);
		} else if (_age > _fadingStartTime) {
			var lerpedAlpha = _mainColor.a * (1 - (_age - _fadingStartTime) / (_activeTime - _fadingStartTime));
			color = new Color(_mainColor.r, _mainColor.g, _mainColor.b, lerpedAlpha);
		} else {
			color = _mainColor;
		}
		
		SetIntermediateColor(color);
		_transform.position += _velocity * deltaTime;
	}
	
	public virtual void Tick(float deltaTime) {
		UpdateAge(deltaTime);
		// Finish runs on every Tick while the age is at or past _activeTime.
		if (_age >= _activeTime) {
			Finish();	
		}
	}
	
	// may be overriden for optimization purposes (and may not check the null)
	protected virtual void SetIntermediateColor(Color color) {
		title.SetColor(color);
		if (_shadowTextObject != null) {
			Color lerpedColor = shadowColor;
			// The shadow keeps its own colour but takes the main colour's alpha, so both fade
			// together.
			lerpedColor.a *= color.a;
			_shadowTextObject.SetColor(lerpedColor);
		}
	}
	
	//	----------------------------------------------------------
	
	protected void Finish() {
		OnFinish(this);
	}
	
	protected void DefaultOnFinishHandler(UIFloating floating) {
	}
}
