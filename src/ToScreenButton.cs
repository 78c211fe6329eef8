/*
 * A navigation button with active and passive variants at the same spot. isActive brings one
 * variant to z 0, pushes the other back to z 1 and tints the label. Presses on either variant
 * raise OnNamedButtonPressed with data, but only while the button is active. The counter badge
 * shows positive numbers and hides for zero or less.
 */
using UnityEngine;
using System;

public class ToScreenButton : MonoBehaviour 
{
	public ButtonProcessor activeButton;
	public ButtonProcessor passiveButton;
	public GameObject      counter;
	public SpriteText      counterLabel;
	public SpriteText      label;
	
	private bool _isActive;
	
	public string data = string.Empty;
	public event Action<string> OnNamedButtonPressed;
	
	public Vector2 size
	{
		get { return new Vector2 (activeButton.uiButton.width, activeButton.uiButton.height); }
	}
	
	public bool isActive
	{
		get { return _isActive; }
		set 
		{ 
			if (_isActive == value) {
				return;
			}
			
			_isActive = value;
			if (value) {
				activeButton.transform.localPosition = Vector3.zero;
				passiveButton.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
				label.Color = new Color(0xce / 255.0f, 0xac / 255.0f, 0x66 / 255.0f);
			} 
			else {
				activeButton.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
				passiveButton.transform.localPosition = Vector3.zero;
				label.Color = Color.white;
			}
		}
	}
	
	public void SetCounter(int number)
	{
		if (number <= 0)
		{
			counter.SetActiveRecursively(false);
		}
		else
		{
			counter.SetActiveRecursively(true);
			counterLabel.Text = number.ToString();
		}
	}

	void Awake ()
	{
		activeButton.OnButtonPressed += ButtonPressed;
		passiveButton.OnButtonPressed += ButtonPressed;
		// _isActive starts false, so setting true here passes the equality check and lays out the
		// active state.
		isActive = true;
		SetCounter(0);
	}

	void ButtonPressed ()
	{
		// While inactive, presses on either variant are swallowed.
		if (isActive)
			LangUtils.InvokeEvent(OnNamedButtonPressed, data);
	}

	void OnDestroy ()
	{
		// Clearing the event drops every subscriber once the object is destroyed.
		OnNamedButtonPressed = null;
	}
}
