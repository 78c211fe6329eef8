/*
 * Wraps a UIButton so that taps raise OnButtonPressed with the button's integer data, and lets
 * callers show or hide the button and its child text together.
 */
using UnityEngine;
using System;

[RequireComponent( typeof(UIButton))]
public class IntButtonProcessor : MonoBehaviour{

    public event Action<int> OnButtonPressed;

    public int data = 0;

    private UIButton _uiButton = null;
    private SpriteText _text = null;  

    private bool _enabled = true;

    /// <summary>
    /// Needs a MeshRenderer on this object, and must be used after Awake has cached the button.
    /// </summary>
    public bool enable
    {
        get {
            return _enabled;
        }
        set {

            _enabled = value;
            
            gameObject.GetComponent<MeshRenderer>().enabled = value;
            _uiButton.enabled = value;

            if (_text != null)
            {
                _text.enabled = value;
                _text.GetComponent<MeshRenderer>().enabled = value;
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
	
	// Use this for initialization
	public void Awake () {
        _uiButton = GetComponent<UIButton>();

        _text = _uiButton.GetComponentInChildren<SpriteText>();

        _uiButton.AddInputDelegate ( ButtonTaped );
	}

    protected void ButtonTaped(ref POINTER_INFO ptr)
    {
        // Only taps fire the event; other pointer events are ignored.
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            LangUtils.InvokeEvent(OnButtonPressed, data);
        }
    }

}
