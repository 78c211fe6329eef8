/*
 * A two-state toggle. Each tap flips switchedON, whose setter shows the matching on/off text and
 * plays the ON or OFF animation. The new state is then passed to OnButtonSwitched.
 */
using UnityEngine;
using System;

public class SwitchButton : MonoBehaviour 
{
	public PackedSprite body;
	public ButtonProcessor button;
	
	public GameObject onText;
	public GameObject offText;
	
	public event Action<bool> OnButtonSwitched;
	
	private bool _switchedON = true;
	
	public bool switchedON
	{
		get {return _switchedON;}
		set 
		{ 
			_switchedON = value;
			
			UnityUtils.SetVisible(onText, _switchedON);
			UnityUtils.SetVisible(offText, !_switchedON);
			
			if (_switchedON)
			{
				body.PlayAnim("ON");
			}
			else
			{
				body.PlayAnim("OFF");
			}
		}
	}
	
	void Start () 
	{
		button.OnButtonPressed += Handle_ButtonTap;
	}
	
	void Handle_ButtonTap ()
	{
		// The setter updates the visuals before the event fires, so listeners see the new state on
		// screen.
		switchedON = !switchedON;
		LangUtils.InvokeEvent(OnButtonSwitched, switchedON);
	}
}
