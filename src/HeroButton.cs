/*
 * Forwards taps on the required UIButton to Buy on the StoreFrontItemPlate of the parent
 * transform, and ignores taps when the parent has no such plate.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class HeroButton : MonoBehaviour{

    private UIButton _uiButton = null;
    private StoreFrontItemPlate _parentItem = null;

	// Use this for initialization
	void Start () {
        _uiButton = GetComponent<UIButton>();
        // Start needs a parent transform, and the plate is looked up once.
        _parentItem = transform.parent.GetComponent<StoreFrontItemPlate>();
        _uiButton.AddInputDelegate ( ButtonTaped );
	}

    void ButtonTaped(ref POINTER_INFO ptr)
    {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            if ( _parentItem != null )
            {
                _parentItem.Buy();
            }
        }
    }

}
