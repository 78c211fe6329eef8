/*
 * Turns a UIButton's raw pointer events into a single OnButtonPressed event, with tint feedback, a
 * click sound and flash or blink effects. Static state is shared by all buttons. buttonsLocked
 * blocks every button, and a non-empty monopolyProcessors list lets only its members react until
 * one is pressed. lastPressedButton allows one press per frame across all buttons. A press is
 * ignored within 0.1 s of the same button's last press.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ButtonProcessor : MonoBehaviour
{
	/// <summary>
	/// Tint offsets written to the material's _TintColor: 0 for normal, +0.2 for pressed, -0.2 for
	/// disabled, alpha always 0.
	/// </summary>
	public static Color usualColour;

	public static Color highlightingColour;

	public static Color disablingColour;

	public string clickSoundID = string.Empty;

	private string defaultClickSoundID = "ShopButton";

	public static bool buttonsLocked;

	private UIButton _uiButton;

	private SpriteText _text;

	private UIScrollList _uiScrollList;

	private PageScrollList _pageScrollList;

	private float _blockDuration = 0.1f;

	private float _tapTime;

	private bool _pressDetected;

	private Color _currentTintColor;

	private static List<ButtonProcessor> monopolyProcessors = new List<ButtonProcessor>();

	private bool _buttonEnabled = true;

	private float _flashTimeLeft;

	private bool _blinking;

	private static ButtonProcessor lastPressedButton = null;

	private static float flashTime;

	private static float maxSaturation;

	public event Action OnButtonPressed;

	public event Action<bool> OnPressDetected;

	static ButtonProcessor()
	{
		usualColour = new Color(0f, 0f, 0f, 0f);
		highlightingColour = new Color(0.2f, 0.2f, 0.2f, 0f);
		disablingColour = new Color(-0.2f, -0.2f, -0.2f, 0f);
		buttonsLocked = false;
		flashTime = 1.15f;
		maxSaturation = 0.5f;
	}

	public static void ResetLock()
	{
		ButtonProcessor.monopolyProcessors.Clear();
		ButtonProcessor.buttonsLocked = false;
	}

	public UIButton uiButton
	{
		get
		{
			return _uiButton;
		}
	}

	/// <summary>
	/// While the button is disabled the flag can only be cleared, which restores the normal tint
	/// without a highlight.
	/// </summary>
	private bool pressDetected
	{
		get
		{
			return _pressDetected;
		}
		set
		{
			if (_pressDetected == value)
			{
				return;
			}
			if (_buttonEnabled)
			{
				_pressDetected = value;
				if (value)
				{
					base.renderer.material.SetColor("_TintColor", highlightingColour);
				}
				else
				{
					base.renderer.material.SetColor("_TintColor", usualColour);
				}
				LangUtils.InvokeEvent(this.OnPressDetected, value);
			}
			else if (!value)
			{
				base.renderer.material.SetColor("_TintColor", usualColour);
				LangUtils.InvokeEvent(this.OnPressDetected, value);
			}
		}
	}

	public Vector2 size
	{
		get
		{
			return new Vector2(_uiButton.width, _uiButton.height);
		}
	}

	public void SetUILock(bool isMonopoly)
	{
		monopolyProcessors.Clear();
		if (isMonopoly)
		{
			monopolyProcessors.Add(this);
		}
	}

	public void SetUILockUntilClick()
	{
		SetUILock(true);
	}

	/// <summary>
	/// The given list is stored, not copied, so the clear after one of its buttons is pressed also
	/// empties the caller's list.
	/// </summary>
	public static void SetUILockUntilClick(List<ButtonProcessor> exceptionButtons)
	{
		monopolyProcessors = exceptionButtons;
	}

	public void SetScrollList(IUIObject scrollList)
	{
		if (scrollList is PageScrollList)
		{
			_pageScrollList = scrollList as PageScrollList;
		}
		else if (scrollList is UIScrollList)
		{
			_uiScrollList = scrollList as UIScrollList;
		}
		else
		{
			_pageScrollList = null;
			_uiScrollList = null;
		}
	}

	/// <summary>
	/// Fires the press directly, without the lock, frame and debounce checks in ButtonTaped.
	/// </summary>
	public void EmulatePress()
	{
		pressDetected = false;
		ButtonPressed();
	}

	protected void ButtonTaped(ref POINTER_INFO ptr)
	{
		bool tapBlocked = Time.realtimeSinceStartup - _tapTime < _blockDuration;
		if ((monopolyProcessors.Count > 0 && !monopolyProcessors.Contains(this)) || lastPressedButton != null || ButtonProcessor.buttonsLocked || !_buttonEnabled || tapBlocked)
		{
			return;
		}
		if (_uiScrollList != null || _pageScrollList != null)
		{
			switch (ptr.evt)
			{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				pressDetected = true;
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				if (pressDetected)
				{
					Vector3 vector = ptr.origPos - ptr.devicePos;
					float dragThreshold = UIManager.instance.dragThreshold;
					// Drag distance is compared squared; with a threshold of 8, a drag over 8
					// units (squared length over 64) cancels the press, so scrolling the list
					// doesn't click.
					if (dragThreshold * dragThreshold < vector.sqrMagnitude)
					{
						pressDetected = false;
					}
				}
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (pressDetected)
				{
					pressDetected = false;
					ButtonPressed();
				}
				break;
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
				break;
			default:
				pressDetected = false;
				break;
			}
		}
		else
		{
			switch (ptr.evt)
			{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				pressDetected = true;
				break;
			// Outside scroll lists a release fires too, and dragging does not cancel the press.
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
				if (pressDetected)
				{
					pressDetected = false;
					ButtonPressed();
				}
				break;
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				break;
			default:
				pressDetected = false;
				break;
			}
		}
	}

	private void ButtonPressed()
	{
		// Blocks presses on all buttons until this button's LateUpdate clears it at the end of the
		// frame.
		lastPressedButton = this;
		_tapTime = Time.realtimeSinceStartup;
		if (App.IsInitialized())
		{
			if (clickSoundID == string.Empty)
			{
				SoundManager.PlaySound(defaultClickSoundID);
			}
			else
			{
				SoundManager.PlaySound(clickSoundID);
			}
		}
		LangUtils.InvokeEvent(this.OnButtonPressed);
		// Releases the monopoly lock only after the handler runs, so the handler can set a new
		// lock first.
		if (monopolyProcessors.Contains(this))
		{
			SetUILock(false);
		}
	}

	private void Awake()
	{
		_uiButton = GetComponent<UIButton>();
		_text = _uiButton.GetComponentInChildren<SpriteText>();
		_uiButton.AddInputDelegate(ButtonTaped);
		_uiScrollList = null;
		_pageScrollList = null;
	}

	/// <summary>
	/// Clears the shared last-pressed reference so a destroyed or disabled button cannot block
	/// every other button.
	/// </summary>
	private void OnDestroy()
	{
		_uiButton.RemoveInputDelegate(ButtonTaped);
		this.OnButtonPressed = null;
		if (lastPressedButton == this)
		{
			lastPressedButton = null;
		}
	}

	private void LateUpdate()
	{
		if (lastPressedButton == this)
		{
			lastPressedButton = null;
		}
	}

	private void OnDisable()
	{
		if (lastPressedButton == this)
		{
			lastPressedButton = null;
		}
	}

	/// <summary>
	/// The flash uses the selection shader, so any blink is stopped first; Update restores it when
	/// the flash ends.
	/// </summary>
	public void Flash()
	{
		_flashTimeLeft = flashTime;
		StopBlinking();
	}

	private void Update()
	{
		if (_flashTimeLeft > 0f)
		{
			_flashTimeLeft -= Time.deltaTime;
			// Brightness follows half a sine wave over the flash time: 0 at the start, 0.5 at the
			// midpoint (0.575 s) and 0 again at the end.
			float brightness = Mathf.Sin(_flashTimeLeft / flashTime * (float)Math.PI) * maxSaturation;
			Color value = new Color(brightness, brightness, brightness, 0f);
			base.renderer.material.SetColor("_TintColor", value);
			// When the flash ends, the tint or shader matching the current enabled and blinking
			// state is restored.
			if (_flashTimeLeft < 0f)
			{
				if (buttonEnebled)
				{
					if (blinking)
					{
						StartBlinking();
					}
					else
					{
						base.renderer.material.SetColor("_TintColor", usualColour);
					}
				}
				else
				{
					base.renderer.material.SetColor("_TintColor", disablingColour);
				}
			}
		}
	}

	public bool buttonEnebled
	{
		get
		{
			return _buttonEnabled;
		}
		// Enabling restores the blink or the normal tint; disabling stops any blink and darkens
		// the tint.
		set
		{
			if (value != _buttonEnabled)
			{
				_buttonEnabled = value;
				if (value)
				{
					if (blinking)
					{
						StartBlinking();
					}
					else
					{
						base.renderer.material.SetColor("_TintColor", usualColour);
					}
				}
				else
				{
					if (blinking)
					{
						StopBlinking();
					}
					base.renderer.material.SetColor("_TintColor", disablingColour);
				}
			}
		}
	}

	public void SetEnabled()
	{
		buttonEnebled = true;
	}

	public void SetDisabled()
	{
		buttonEnebled = false;
	}

	public bool blinking
	{
		get
		{
			return _blinking;
		}
		set
		{
			_blinking = value;
			// Blinking only starts while enabled and not flashing; otherwise the flag is kept and
			// applied later.
			if (_blinking && _flashTimeLeft <= 0f && _buttonEnabled)
			{
				StartBlinking();
			}
			else
			{
				StopBlinking();
			}
		}
	}

	/// <summary>
	/// Switches this renderer's material to the animated blink shader with fixed timing values;
	/// StopBlinking swaps it back to the selection shader.
	/// </summary>
	private void StartBlinking()
	{
		Material material = base.renderer.material;
		material.shader = Shader.Find("EpicHeroes/UI/UIAnimatedBlink");
		material.SetFloat("_Multiplier", 0.3f);
		material.SetFloat("_TimeDelayX", 0.3f);
		material.SetFloat("_TimeDelayY", 0.3f);
		material.SetFloat("_TimeShift", 2f);
		material.SetFloat("_Duration", 3.5f);
		material.SetFloat("_BlinkDuration", 0.35f);
		base.renderer.material = material;
	}

	private void StopBlinking()
	{
		Material material = base.renderer.material;
		material.shader = Shader.Find("EpicHeroes/UI/Selection");
		base.renderer.material = material;
	}
}
