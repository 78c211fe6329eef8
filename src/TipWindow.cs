/*
 * Slide-in tip panel. SetBehaviour places the panel just beyond the top or bottom of a
 * 1280-unit-high screen and configures the roller. SetContent fills the text and the optional
 * portrait, and Show and Hide roll the panel on or off. Two flags guard the rolls: Show and Hide
 * are ignored while a roll runs or when the panel is already in the target state. The roll
 * callbacks reset the flags before raising OnShowFinish or OnHideFinish.
 */
using UnityEngine;
using System;

public class TipWindow : MonoBehaviour
{
	public enum Align
	{
		TOP,
		BOTTOM
	}
	
	private const float _screenHeight = 1280.0f;
	private const float _hideShift = 380.0f;
	
	public SpriteText 	titleText;
	public SpriteText	descriptionText;
	public SpriteText 	tapToContinueLabel;
	public GameObject	portrait;
	public ButtonProcessor	continueButton;
	public SimpleSprite portraitSprite;
	public UIPanelRoller panel;
	public SlicedSprite background;

	public event Action OnHideFinish;
	public event Action OnShowFinish;
	public event Action	TapToContinuePressed;
	
	private bool	_rollingNow;
	private bool	_showingNow;
	
	public bool shown
	{
		get
		{
			return _showingNow;
		}
	}

	private float _height
	{
		get 
		{
			return background.height; 
		}
	}


	public void SetBehaviour(Align align, bool enableTapToContinue, float _rollTime)
	{
		if (enableTapToContinue == true)
		{
			continueButton.OnButtonPressed += this.ContinueButtnTap_Handler;
		}
		else
		{
			// With tap-to-continue off, the button is scaled to zero, its label is hidden and no
			// handler is attached.
			continueButton.transform.localScale = new Vector3(0,0,0);
			UnityUtils.SetVisible(tapToContinueLabel.gameObject, false);
		}
		
		switch (align)
		{
		case Align.TOP:
			// Example: a background 200 high gives y = 640 + 100 = 740, so the panel's lower edge
			// rests on the top edge of a screen centred on zero.
			panel.transform.localPosition = new Vector3(0,_screenHeight/2 + _height/2, 0);
			panel.placement = UIPanelRoller.Placement.ScreenTop;
			break;
		case Align.BOTTOM:
			panel.transform.localPosition = new Vector3(0,-_screenHeight/2 - _height/2, 0);
			panel.placement = UIPanelRoller.Placement.ScreenBottom;
			break;
		default:
			break;
		}
		
		panel.rollDistance = _hideShift;
		panel.rollTime = _rollTime;
	}
	
	public void SetContent(string title, string description, string portraitTexturePath)
	{
		titleText.Text = title;
		descriptionText.Text = description;

		// Only a non-empty path loads a texture, which is then shown over the sprite's full UV
		// range.
		if (portraitTexturePath == string.Empty)
		{
			UnityUtils.SetVisible(portrait, false);
		}
		else
		{
			UnityUtils.SetVisible(portrait, true);
			portraitSprite.SetTexture(AssetBundlesUtils.CheckLoadAndInstantiateTexture(portraitTexturePath));
			portraitSprite.SetUVs(new Rect(0,0, 1,1));
		}
	}
	
	public void Hide()
	{
		if (!_showingNow || _rollingNow)
			return;
		
		_rollingNow = true;
		panel.RollOff(HidingFinish_Handler);
	}

	public void Show()
	{
		if (_showingNow || _rollingNow)
			return;
		
		_rollingNow = true;
		panel.RollOn(ShowingFinish_Handler);
	}

	
	private void HidingFinish_Handler()
	{
		_showingNow = false;
		_rollingNow = false;
		
		LangUtils.InvokeEvent(OnHideFinish);
	}
	
	private void ShowingFinish_Handler()
	{
		_showingNow = true;
		_rollingNow = false;

		LangUtils.InvokeEvent(OnShowFinish);		
	}
	
	private void ContinueButtnTap_Handler()
	{
		// Taps are dropped only during a hide roll, the one state in which _showingNow and
		// _rollingNow are both true.
		if (!_showingNow || !_rollingNow)
			LangUtils.InvokeEvent(TapToContinuePressed);
	}
	
}
