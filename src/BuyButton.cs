/*
 * Forwards a tap on the sibling UIButton to the owning store plate's Buy, once Init has registered
 * the input delegate.
 */
using UnityEngine;

[RequireComponent (typeof(UIButton))]
public class BuyButton:MonoBehaviour
{
    private UIButton _uiButton;
    private StoreFrontItemPlate _parentItem;


    public BuyButton ()
    {
    }

    public void Init(StoreFrontItemPlate parentItem)
    {
        _parentItem = parentItem;
        _uiButton = GetComponent<UIButton>();
        _uiButton.AddInputDelegate(ButtonTaped);
    }

    protected void ButtonTaped(ref POINTER_INFO ptr)
    {
        // Only TAP events buy, and only when Init was given a plate; other pointer events are
        // ignored.
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP){
            if(_parentItem!=null)
                _parentItem.Buy();
        }

    }

}
