//-----------------------------------------------------------------------------
// UIButtonController
//
// This is the master class for our UI button classes.  It will contain 
// everything that every button class will have, such as the basic 
// startup functionality and a reference to the EZGUI UIButton object.
//-----------------------------------------------------------------------------

using System;
using UnityEngine;

/// <summary>
/// Base for button scripts: wires the UIButton on this object to the virtual OnButtonPressed.
/// </summary>
public class UIButtonController : MonoBehaviour
{
  public delegate void Delegate();
  
  protected Transform _transform;

  //-----------------------------------------------------------------------------
  // Public variables
  //-----------------------------------------------------------------------------
  public UIButton uiButton
  {
    get
    {
      // Looks up the UIButton once and caches it; if none is attached it returns null and looks
      // again on each access.
      if (null == _uiButton)
      {
        return _uiButton = gameObject.GetComponent<UIButton> ();
      }
      else
      {
        return _uiButton;
      }
    }
  }

  private UIButton _uiButton;    // the UIButton object we will wrap  
  
  //--------------------------------------------------------------------------
  // Our "constructor" method.  Cache the transform.
  //--------------------------------------------------------------------------
  void Awake()
  {
    // Cached for subclasses to avoid repeated transform lookups.
    _transform = transform;
  }

  //--------------------------------------------------------------------------
  // VIRTUAL METHOD: 
  //    OnButtonPressed
  //
  // Called when the UIButton is touched.
  //--------------------------------------------------------------------------
  protected virtual void OnButtonPressed(ref POINTER_INFO ptr)
  {}
  
  //----------------------------------------------------------------------------
  // Update() method.  Does nothing here; subclasses may override it.
  //----------------------------------------------------------------------------
  protected virtual void Update()
  {}

  //--------------------------------------------------------------------------
  // Start(); called by Unity soon after object instantiation
  //--------------------------------------------------------------------------
  protected virtual void Start() 
  {
    // Replaces any input delegate already set on the UIButton. Subclasses overriding Start must
    // call base.Start or presses are never delivered.
    uiButton.SetInputDelegate(OnButtonPressed);
  }

}
