/*
 * Turns mouse drags from a sibling InputAdapter into actions. A left-button drag posts circles
 * into a sibling fog-of-war component where a ray from the pointer hits geometry. A right-button
 * drag pans the main camera. Each drag's handlers are attached when the drag starts and detached
 * on its release.
 */
using UnityEngine;

public class InputTest : MonoBehaviour
{
    private InputAdapter _adapter;

	private FogOfWarBase _fow;

	public InputTest ()
	{
	}

	private void Awake()
	{
		_adapter = GetComponent<InputAdapter>();
		_fow = GetComponent<FogOfWarBase>();
	}

    void Start ()
	{	
		// Without an InputAdapter on the same object, no input is ever handled.
		if (null == _adapter) return;		
		_adapter.OnAppInput += Handle_AppInput;
	}	
	
	/// <summary>
	/// Runs once per new input event; only TouchMove events get per-update handlers, chosen by
	/// mouse button.
	/// </summary>
	public void Handle_AppInput(AppInput evt)
	{
		if (evt is TouchMove)
		{
			TouchMove touchMove = evt as TouchMove;
			
			if (touchMove.Src == InputSrc.MouseLeft)
			{
				touchMove.OnUpdate += HandleMoveFOW;
			}
			else if (touchMove.Src == InputSrc.MouseRight)
			{
				touchMove.OnUpdate += HandleMoveCamera;
			}
			
			touchMove.OnRelease += HandleRelease; 
		}		
	}
	
	public void HandleMoveFOW(AppInput evt)
	{
		TouchMove touchMove = evt as TouchMove;
		if (null == touchMove) return;
		// Screen x and y come from the touch, and z is 0, so the ray starts at the camera's near
		// plane.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(touchMove.Position.x, touchMove.Position.y, 0));
		
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo)) // Ray hit something
		{
			// Posts a circle of size 8 at the world hit point; nothing happens when the ray
			// misses.
			_fow.PostCircleBounded(hitInfo.point, 8);
		}
	}
	
	public void HandleMoveCamera(AppInput evt)
	{
		TouchMove touchMove = evt as TouchMove;
		if (null == touchMove) return;
		
		// Moves the camera against the drag in world space: screen x maps to world x, and screen y
		// maps to world z. For example, a delta of (5, 3) moves it by (-5, 0, -3).
		Camera.main.transform.Translate(new Vector3(-touchMove.Delta.x, 0, -touchMove.Delta.y), Space.World);
	}
	
	/// <summary>
	/// Detaches this drag's handlers so its event object no longer calls back into this component.
	/// </summary>
	public void HandleRelease(AppInput evt)
	{
		TouchMove touchMove = evt as TouchMove;
		touchMove.OnRelease -= HandleRelease;

		if (evt.Src == InputSrc.MouseLeft)
		{
			touchMove.OnUpdate -= HandleMoveFOW;
		}
		else if (evt.Src == InputSrc.MouseRight)
		{
			touchMove.OnUpdate -= HandleMoveCamera;
		}
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	}
}
