using UnityEngine;

/// <summary>
/// Sits on the "Boot" scene object beside BootDevice and leads to the boot screen's GUI, through
/// which BootDevice shows the loading label and its dialogs.
/// </summary>
public class Boot : MonoBehaviour
{
	public BootGUI BootGui;
}
