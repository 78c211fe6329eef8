using UnityEngine;
using System;

/// <summary>
/// On-screen combat ability button. It shows cooldown, flash and press-resize feedback, and for
/// dragable abilities it reports the drop point on the ground.
/// </summary>
public class AbilityButton : MonoBehaviour
{
	// BEGIN UI EVENTS
	public Action<AbilityButton> OnAbilityBtnReleased = null;
	public Action<AbilityButton, Vector3> OnAbilityBtnDrop = null;
	public Action<AbilityButton> OnAbilityBtnDragStarted = null;
	// END UI EVENTS
	public SimpleSprite abilitySprite;
	public UIProgressBar progressBar;	
	public Transform dragableArrow;
	public bool dontResizeWhileInactive = false;
	
	public int id{get;set;}
	
	// BEGIN FLASH PARAMETERS
	public float flashTime = 0.5f; // in seconds
	public float maxSize = 1.1f;
	public float resizeTime = 0.5f; // in seconds
	public float maxSaturation = 1f;// maximum saturation of burn
	private float _flashTimeLeft = 0f;
	private float _resizeTimeLeft = 0f;
	private Material _imageMaterial = null;// material for color burn
	// END FLASH PARAMETERS
	
	private UIButton _button; // ui element to handle input
	private Transform _buttonTransform; // button transform to set offset when held
	private Transform _markerTransform; // transform of the range marker
	private Transform _imageTransform;// button image transform to resize it
	private Transform _progressTransform;
	
	private float _originStartSize;
	private float _maxDelta = 0; // maximum delta after single move
	
	private bool _active = true;
	private bool _visible = true;
	private bool _dragable = false;

	/// <summary>
	/// Setting the same value does nothing. A real change always flashes. Turning off blocks
	/// dragging and fills the progress bar. Turning on restores dragging only if the ability is
	/// dragable.
	/// </summary>
	public bool buttonActive {
		get { return _active; }
		set {
			if (_active == value) { return; }
			
			_active = value;
		
			Flash();

			// disable button
			if (_active) {
				_button.IsDraggable = _dragable;
			} else {
				_button.IsDraggable = false;
				progressBar.Value = 1f; // fill in progress bar
			}	
			
		}
    }
	
	/// <summary>
	/// Every real change removes the range marker, whether showing or hiding.
	/// </summary>
	public bool visible {
		get { return _visible; }
		set {
			if (value == _visible) { return; }
			
			gameObject.SetActiveRecursively(value);
			DestroyMarker();
			_visible = value;
		}
	}
	
	// shared values
	private Vector3 _startPos = Vector3.zero; // global position of the button when held
	private string _textureName = string.Empty; // for debug purpose
	
	/// <summary>
	/// Get button size
	/// </summary>
	public Vector2 Size() {
		// Progress bar size times local scale, e.g. 100x80 at scale 0.5 gives 50x40.
		return new Vector2(progressBar.width * transform.localScale.x, progressBar.height * transform.localScale.y);
	}
	
	/// <summary>
	/// Sets the size.
	/// </summary>
	/// <param name='size'>
	/// Size.
	/// </param>
	public void SetSize(Vector2 size) {
		// Before Init has run there is no button, so this does nothing.
		if(_button != null) {
			_button.width = size.x;
			_button.height = size.y;

		}
	}
	
	/// <summary>
	/// Enable the button.
	/// </summary>
	public void Enable() {
		// Unlike buttonActive, this neither flashes nor restores dragging.
		progressBar.Value = 0f;
		_active = true;
	}
	
	/// <summary>
	/// Disable the button.
	/// </summary>
	public void Disable() {
		// Uses _button, so Init must have run first.
		progressBar.Value = 1f;
		_active = false;
		_button.IsDraggable = false;
	}
	
	/// <summary>
	/// Sets the ability.
	/// </summary>
	/// <param name='textureName'>
	/// Texture name.
	/// </param>
	/// <param name='dragable'>
	/// The button could be dragged to set position (like grenade throw)
	/// </param>
	public void SetAbility(string textureName, bool dragable) {
		// An empty name keeps the current texture.
		if (textureName != string.Empty) {
			var texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Abilities/" + textureName);
			abilitySprite.SetTexture(texture);
			abilitySprite.SetUVs(new Rect(0,0,1f,1f))		; // just to force update
		}
		_dragable = dragable;
		_textureName = textureName;
		// A zero scale hides the drag arrow.
		if (dragable) {
			dragableArrow.localScale = Vector3.one;
		}else{
			dragableArrow.localScale = Vector3.zero;
		}
		
		// Init adds a new UIButton component each time it runs.
		Init();
	}
	
	public void SetCooldownProgress (float cooldown, float cooldownLeft) 
	{
		// Fraction of cooldown remaining, e.g. 2.5 left of 10 gives 0.25. The icon stays gray
		// while this is above zero.
		var progress = cooldownLeft / cooldown;
		
		progressBar.Value = progress;

		grayscaleEnabled = (0 < progress);
	}
	
	public void SetMarkerParameters (GameObject prefab, float radius) {
		
		// Any previous marker goes back to the cache before the new one is made.
		if ((bool)_markerTransform) {
			GameObjectCache.Destroy(_markerTransform.gameObject);
			_markerTransform = null;
		}
		
		// init marker
		_markerTransform = GameObjectCache.Instantiate(prefab).transform;
		var particleSystemComponent = _markerTransform.gameObject.GetComponentInChildren<ParticleSystem>();
		if (null == particleSystemComponent) {
			// With no particle system the radius scales the marker to a diameter, e.g. radius 3
			// gives scale 6. Otherwise startSize is multiplied by the radius, and the original is
			// saved so DestroyMarker can restore it before the cached object is reused.
			_markerTransform.localScale = new Vector3(2f*radius, 2f*radius, 2f*radius);
		}else{
			_originStartSize = particleSystemComponent.startSize; 
			particleSystemComponent.startSize *= radius;
		}
	}
	
	// TO STRING METHOD
	public override string ToString() {
		return "Ability " + _textureName + " button";
	}
	
	// PRIVATES
	private void Init () {
		// init progress bar on the button
		_progressTransform = progressBar.transform;
		// init input handler
		_button = gameObject.AddComponent<UIButton>();
		
		_button.width = abilitySprite.width; // just to allow box
		_button.height = abilitySprite.height;
		// The button renderer is hidden; the button only collects input.
		_button.GetComponent<MeshRenderer>().enabled = false;
		
		_button.AddInputDelegate(ButtonTaped);
		_button.IsDraggable = _dragable;
		
		// The drag delegate is hooked only for dragable buttons, and Release unhooks it under the
		// same condition.
		if (_dragable) {
			_button.SetDragDropDelegate(DragDropDelegate);
		}
		_buttonTransform = _button.transform;
		_imageTransform = abilitySprite.transform;
		
		progressBar.Value = 0f; // fill in progress bar
		
		// get color burn material from image and set initial value
		float saturation = 0;
		var colorBurn  = new Color(saturation, saturation, saturation, 0);
		progressBar.renderer.material.SetColor("_TintColor", colorBurn);

		// The flash tint is written to this material in Update.
		_imageMaterial = abilitySprite.renderer.material;
		// A _GrayLineX of 1 shows full color and 0 shows gray; grayscaleEnabled switches between
		// them.
		abilitySprite.renderer.material.SetFloat("_GrayLineX", 1f);
	}
	
	private void Flash() {
		_flashTimeLeft = flashTime;		
		// The progress bar stays hidden until the flash timer runs out in Update.
		progressBar.renderer.enabled = false;
	}
	
	private void Resize() {
		_resizeTimeLeft = resizeTime;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (_flashTimeLeft > 0) {
			_flashTimeLeft -= Time.deltaTime;
			// With t going from 1 to 0, cos(1-2t) starts near 0.54, peaks at 1 when t is 0.5, and
			// ends near 0.54, all times maxSaturation.
			var saturation = Mathf.Cos(-2*(_flashTimeLeft/flashTime) + 1f) * maxSaturation;
			var colorBurn  = new Color(saturation, saturation, saturation, 0);
			
			_imageMaterial.SetColor("_TintColor", colorBurn);
			// The last step overshoots below zero, so the tint is reset exactly and the bar shown
			// again.
			if (_flashTimeLeft < 0) {
				_imageMaterial.SetColor("_TintColor", new Color(0,0,0,0));
				progressBar.renderer.enabled = true;
			}
		}
		if (_resizeTimeLeft > 0) {
			_resizeTimeLeft -= Time.deltaTime;
			// Same curve for scale. With maxSize 1.1 it goes about 1.054, then 1.1, then 1.054,
			// and snaps back to 1 at the end.
			var size = Mathf.Cos(-2*(_resizeTimeLeft/resizeTime) + 1f) * (maxSize - 1) + 1;
			
			_imageTransform.localScale = new Vector3(size, size, 1f);
			if (_resizeTimeLeft < 0) {
				_imageTransform.localScale = Vector3.one;
			}
		}
	}
	
	private void ButtonTaped (ref POINTER_INFO ptr) 
	{
		// update start position of button
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			// Dragable buttons take their start position at drag Begin instead.
			if (!_dragable) {
				_startPos = ptr.devicePos;
			}
			
			// Press feedback also plays on inactive buttons unless dontResizeWhileInactive is set.
			if (false == dontResizeWhileInactive || _active) {
				Resize();
			}
		}
		
		// An inactive button gives press feedback only and never fires events.
		if (!_active) {
			return;
		}
		
		// extract dragable type
		if(_dragable) { // dragable attack
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				LangUtils.InvokeEvent(OnAbilityBtnReleased, this);
				Flash();				
			}
		} else { // melee attack
			// detect control onPress
			
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				Flash();
				LangUtils.InvokeEvent(OnAbilityBtnReleased, this);
			}
			
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) {
				var move = ptr.devicePos - _startPos;
				// A release counts as a tap only if the pointer moved less than _maxDelta.
				// _maxDelta is raised only during drag updates.
				if (move.magnitude < _maxDelta) { // release without drag
					Flash();
					LangUtils.InvokeEvent(OnAbilityBtnReleased, this);
					_startPos = Vector3.zero;
				}
			}
		}
	}
	
	private void DragDropDelegate (EZDragDropParams parms) 
	{
		if (!_active) {
			return;
		}
		
		if (parms.evt == EZDragDropEvent.Begin)  {
			// Start position and largest offset are reset for every drag.
			_startPos = _buttonTransform.position;
			_maxDelta = 0;
			LangUtils.InvokeEvent(OnAbilityBtnDragStarted, this);
		} else if (parms.evt == EZDragDropEvent.Update) {
			var move = _startPos - _buttonTransform.position;
			if (_maxDelta < move.magnitude) {
				_maxDelta = move.magnitude;
			}
			if (_markerTransform != null) {
				_markerTransform.position = CombatInputResolver.Screen2Ground3D(parms.ptr.devicePos);			
			}
		} else if (parms.evt == EZDragDropEvent.Dropped) {
			DestroyMarker();
			var move = _startPos - _buttonTransform.position;
			// A drop farther than half the icon width fires OnAbilityBtnDrop at the ground point.
			// A drag that never went past half the width counts as a plain release. For example,
			// width 64 gives a threshold of 32.
			if (move.magnitude > abilitySprite.width/2) {
				LangUtils.InvokeEvent(OnAbilityBtnDrop, this, CombatInputResolver.Screen2Ground3D(parms.ptr.devicePos));
			} else if (_maxDelta < abilitySprite.width/2) {
				LangUtils.InvokeEvent(OnAbilityBtnReleased,this);
			}
		} else if (parms.evt == EZDragDropEvent.Cancelled) {
			DestroyMarker();
		}
	}
	
	private void DestroyMarker() {
		if (_markerTransform == null) {
			return;
		}
		var particleSystemComponent = _markerTransform.gameObject.GetComponentInChildren<ParticleSystem>();
		if (null != particleSystemComponent) {
			particleSystemComponent.startSize = _originStartSize;
		}
		GameObjectCache.Destroy(_markerTransform.gameObject);
		_markerTransform = null;
	}
	
	public void Release() {
		// Deactivates first, then cancels any drag, removes the marker, unhooks delegates and
		// clears all listeners.
		_button.gameObject.SetActiveRecursively(false);
		_button.CancelDrag();
		DestroyMarker();
		_button.RemoveInputDelegate(ButtonTaped);
		if (_dragable) {
			_button.RemoveDragDropDelegate(DragDropDelegate);	
		}
		OnAbilityBtnReleased = null;
		OnAbilityBtnDrop = null;
		OnAbilityBtnDragStarted = null;
	}
	
	private bool _grayscaleEnabled = false;
	public bool grayscaleEnabled {
		get { return _grayscaleEnabled; }
		set {
			// The material changes only when the value actually changes.
			if (value != _grayscaleEnabled) {
				if (value) {
					abilitySprite.renderer.material.SetFloat("_GrayLineX", 0f);
				} else {
					abilitySprite.renderer.material.SetFloat("_GrayLineX", 1f);
				}
				_grayscaleEnabled = value;
			}
		}
	}
}
