/*
 * Forwards taps on the attached UIButton as OnButtonPressed events that carry this component's
 * data string.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class StringButtonProcessor : MonoBehaviour
{
	private UIButton _uiButton;
	
	public string data = string.Empty;
	
	public event Action<string> OnButtonPressed;
	
	public Vector2 size
	{
		get { return new Vector2 (_uiButton.width, _uiButton.height); }
	}
	
	public void Awake()
	{
		_uiButton = this.GetComponent<UIButton> ();
        _uiButton.AddInputDelegate (this.ButtonTaped);
	}
	
	protected void ButtonTaped( ref POINTER_INFO ptr )
	{
		// Only TAP events raise OnButtonPressed; all other pointer events are ignored.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) 
		{
			LangUtils.InvokeEvent( OnButtonPressed, data);
		}
	}
}
