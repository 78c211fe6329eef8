/*
 * Loads a popup prefab under the app's UI camera at its origin and fills the title and description
 * with localized strings. When OK is pressed, it raises PopUpClosed and then destroys itself.
 */
using UnityEngine;
using System;

public class StdPopUp : MonoBehaviour {
	
	public event Action PopUpClosed;
	public ButtonProcessor okButton;
	public SpriteText titleSprite;
	public SpriteText descriptionSprite;
	
	void Start () {
		// InvokePopUp returns the script, so callers subscribe to PopUpClosed before OK can be
		// pressed.
		okButton.OnButtonPressed += OkButtonPressed;
	}
	
	private void SetContent(string title, string description){
		titleSprite.Text = Zenmetor.Localization.Strings.GetString(title);
		descriptionSprite.Text = Zenmetor.Localization.Strings.GetString(description);
	}

	private void OkButtonPressed () {
		// The event fires before Destroy, so handlers run while the popup object still exists.
		LangUtils.InvokeEvent(PopUpClosed);
		GameObject.Destroy(this.gameObject);
	}

	public static StdPopUp InvokePopUp(string title, string description){
		GameObject popUp =  AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "StdPopUp");
		popUp.transform.parent = App.Instance().uiCamera.transform;
		popUp.transform.localPosition = Vector3.zero;
		StdPopUp popUpScript = popUp.GetComponent<StdPopUp>();
		popUpScript.SetContent(title, description);
		return popUpScript;
	}
}
