using UnityEngine;

//-----------------------------------------------------------------------------
// UICameraCheatButton
//
// Button that toggles the UI camera on and off.
//-----------------------------------------------------------------------------
public class UICameraCheatButton : UIButtonController
{
  //--------------------------------------------------------------------------
  // VIRTUAL METHOD:
  //    OnButtonPressed
  //
  // Called when the UIButton is touched.
  //--------------------------------------------------------------------------
  protected override void OnButtonPressed(ref POINTER_INFO ptr)
  {
    // Only taps toggle; other pointer events reaching the delegate are ignored.
    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
    {
      GameObject go = App.Instance().uiCamera.gameObject;
      // Deactivates the whole camera object; the next tap turns it back on.
      go.active = !go.active;
    }
  }
}
