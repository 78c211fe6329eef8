using System;

public class AbilityUI : UIButtonController
{
	public int id {get;set;}

	public delegate bool DelegateReturnBool();

	public delegate void DelegateWithSelf(ActorAbilityProfile ui);

	// class in charge of processing single type of class ability

	public Action<AbilityUI> OnAbilityBtnReleased = null;
	
	// set to visible / not visible all ui related to ability	
	public void Visible(bool flag) {
		// Shows or hides the whole hierarchy, including all ability UI under it.
		gameObject.SetActiveRecursively(flag);
	}
		
	/// <summary>
	/// Stops updates and input on the button; the object itself stays in the scene.
	/// </summary>
	public virtual void Shutdown () {
		enabled = false;
		uiButton.controlIsEnabled = false;
	}

	public Action<AbilityUI, UnityEngine.Vector3> OnAbilityBtnDrop;
}
