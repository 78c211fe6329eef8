/*
 * Turns touch input on the ability button into one release event, raised on a tap or on a release
 * that follows a press on the button.
 */
using UnityEngine;
using Zenmetor.Localization;

public class AbilityTouchUI : AbilityUI
{
	private bool _touch = false;
	
	protected override void OnButtonPressed (ref POINTER_INFO ptr) 
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			_touch = true;
		}
		
		if (
			(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && _touch) || 
			(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		) {
			LangUtils.InvokeEvent(OnAbilityBtnReleased, this);
		}
		
		// Release, release off the button and tap all end the touch, so a later release without a
		// new press raises nothing.
		if (
			(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) || 
			(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) ||
			(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		) {
			_touch = false;
		}
	}
}
