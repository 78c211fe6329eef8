/*
 * Shows a message bar with a title, description and optional hero portrait that rolls on and off
 * through a panel transition. It closes after a countdown, on a tap of the continue button, or on
 * any touch when auto-hide is enabled. After the roll-off it raises WindowDestroyed and destroys
 * its own game object, so each instance is shown and hidden once.
 */
using System;
using UnityEngine;

public class BottomPopup : MonoBehaviour
{
	public SpriteText titleText;

	public SpriteText descriptionText;

	public Transform continueButton;

	public Transform portraitOffset;

	public UIPanelRoller transitionPanel;

	public float timeout = 1.5f;

	private bool _autoHideEnabled;

	private float _currentTimeout;

	private float _showTime;

	private bool _show;

	private GameObject portraitObject;

	public event Action ContinueTapped;

	public event Action WindowDestroyed;

	/// <summary>
	/// True from Show until Close starts the roll-off.
	/// </summary>
	public bool readable
	{
		get
		{
			return _show;
		}
		private set
		{
		}
	}

	private void Awake()
	{
		continueButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnContinueButtonTapped;
	}

	/// <summary>
	/// Putting the continue button on the UI layer lets it receive taps; layer 0 takes it off that
	/// layer.
	/// </summary>
	public void SetBehaviour(bool autoHide, bool closeOnContinueTap)
	{
		if (closeOnContinueTap)
		{
			continueButton.gameObject.layer = UIContext.UI_LAYER_ID;
		}
		else
		{
			continueButton.gameObject.layer = 0;
		}
		_autoHideEnabled = autoHide;
	}

	/// <summary>
	/// Any previous portrait is destroyed immediately, so repeated calls leave one portrait under
	/// portraitOffset.
	/// </summary>
	public void SetContent(string title, string description, string portraitId)
	{
		titleText.Text = title;
		descriptionText.Text = description;
		if (portraitObject != null)
		{
			UnityEngine.Object.DestroyImmediate(portraitObject);
		}
		if (!string.IsNullOrEmpty(portraitId))
		{
			portraitObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + portraitId);
			portraitObject.transform.parent = portraitOffset;
			portraitObject.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// A positive time closes the popup after that many seconds; 0 keeps it up until it is closed
	/// another way.
	/// </summary>
	public void Show(float time)
	{
		_showTime = time;
		Show(true);
	}

	public void Close()
	{
		_autoHideEnabled = false;
		Show(false);
	}

	private void OnContinueButtonTapped()
	{
		Close();
		LangUtils.InvokeEvent(this.ContinueTapped);
	}

	private void Update()
	{
		if (_showTime > 0f)
		{
			_showTime -= Time.deltaTime;
			if (_showTime < 0f)
			{
				_showTime = 0f;
				Close();
			}
		}
		// Auto-hide runs only when no countdown is active; any touch or held left mouse button
		// closes the popup.
		if (_autoHideEnabled && _showTime <= 0f)
		{
			if (Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				_currentTimeout = 0f;
				Close();
			}
			else
			{
				_currentTimeout += Time.deltaTime;
			}
			if (_currentTimeout > timeout)
			{
				Show(true);
			}
		}
	}

	private void OnHideFinish(EZTransition transition)
	{
		LangUtils.InvokeEvent(this.WindowDestroyed);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Acts only on a change of state, so repeated calls don't restart the transition.
	/// </summary>
	private void Show(bool show)
	{
		if (show != _show)
		{
			_show = show;
			if (show)
			{
				transitionPanel.RollOn(delegate
				{
				});
			}
			else
			{
				// The roll-off callback raises WindowDestroyed and then destroys the object.
				transitionPanel.RollOff(delegate
				{
					LangUtils.InvokeEvent(this.WindowDestroyed);
					TerminateWnd();
				});
			}
		}
	}

	/// <summary>
	/// Restarts the countdown without replaying the roll-on.
	/// </summary>
	public void SetNewTime(float time)
	{
		_showTime = time;
	}

	public void TerminateWnd()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
