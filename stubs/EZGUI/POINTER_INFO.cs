// Stand-in for the EZGUI UI package: the state of one pointer (touch or mouse) as handed to controls.
using UnityEngine;

/// <summary>
/// What a pointer did this frame, where it is and where it was pressed.
/// </summary>
public struct POINTER_INFO
{
	/// <summary>
	/// The kind of input a control receives.
	/// </summary>
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		DRAG,
		RELEASE_OFF
	}

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
	public Vector3 inputDelta;
	public Ray ray;
	public Camera camera;
	public IUIObject targetObj;
}
