/*
 * Locks the UI by showing its own game object and unlocks it by hiding it.
 */
using UnityEngine;

public class UILocker : MonoBehaviour
{

    public UILocker()
    {
    }

	public void LockUI()
    {
        UnityUtils.SetVisible(gameObject, true);
    }

    public void UnlockUI()
    {
        UnityUtils.SetVisible(gameObject, false);
    }

}
