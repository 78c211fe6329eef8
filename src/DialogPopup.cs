/*
 * Popup instantiated from the Resources prefab "UI/menu/DialogPopup" and rendered by the camera
 * object named "UICamera". Create adds this component to the new object, and its Awake sorts the
 * child UIButtons into left, right and close by GameObject name, which Button then returns by
 * type.
 */
using System;

using UnityEngine;

public class DialogPopup : MonoBehaviour
{
	private GameObject _leftButton;
	private GameObject _rightButton;	
	private GameObject _closeButton;
	
	public static DialogPopup Create()
	{
	    GameObject newDialogObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/menu/DialogPopup")) as GameObject;
        EZScreenPlacement ezScreenPlacement = newDialogObj.GetComponent<EZScreenPlacement>();
        ezScreenPlacement.RenderCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        DialogPopup dialog = newDialogObj.AddComponent<DialogPopup>();
        return dialog;		
	}

	private void Awake()
	{
		UIButton[] buttons = base.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons) 
		{
            // Any button not named RightButton or LeftButton counts as the close button; if there
            // are several, the last one found is kept.
            if("RightButton" == button.gameObject.name)
            {
                _rightButton = button.gameObject;
            }
            else if("LeftButton" == button.gameObject.name)
            {
                _leftButton = button.gameObject;
			}
            else
            {
                _closeButton = button.gameObject;
            }     
		}
	}

	private GameObject Button(DialogPopupButton type)
	{
        if(type == DialogPopupButton.Right)
        {
	    	return _rightButton;
        } 
        else if (type == DialogPopupButton.Left)
        {
            return _leftButton;
        }
        else
        {
            // Every type other than Right or Left maps to the close button.
            return _closeButton;
        }
	}
	
	public void InitButton<T> (DialogPopupButton type, string text) where T: UIButtonController
	{
	}

	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
