/*
 * On Awake, destroys every direct child of this object except any child named "UILocker". Unity
 * carries out Destroy after the current frame, not during the loop.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// UICameraInitializer
//-----------------------------------------------------------------------------

public class UICameraInitializer : MonoBehaviour
{
  void Awake()
  { 
    // destroy all UI parts except locker
    foreach (Transform child in transform)
    {
      if (child.name != "UILocker")
      {
        GameObject.Destroy(child.gameObject);
      }
    }
  }
}
