using UnityEngine;

// This script sticks a container to world space position by gived height & alignment parameters
public class WorldSticker : MonoBehaviour
{
	private Camera _cam;	// main camera
	private Camera _uiCamera;	// UI camera
	
	private Transform _transform;
	
	public Vector3 WorldOffset = new Vector3(0, 5.0f, 0);
	
	private Vector3 _stickTo = Vector3.zero;
	
	void Awake()
	{
		_transform = this.transform;
	}
	
	public void Init(Vector3 stickTo, Camera mainCamera, Camera uiCamera)
	{
		_cam = mainCamera;
		_uiCamera = uiCamera;
		
		_stickTo = stickTo;
	}

	// Update is called once per frame
	void Update ()
	{
		// Vector3.zero means no stick point, so a point exactly at the world origin is never
		// followed.
		if(_cam == null || _uiCamera == null || _stickTo == Vector3.zero)
			return;
		
		Vector3 viewPortVector = _cam.WorldToViewportPoint(_stickTo + WorldOffset);
		// The main camera's viewport depth is reused as the UI camera depth.
		Vector3 worldPosition = _uiCamera.ViewportToWorldPoint(viewPortVector);
		
		_transform.position = worldPosition;
	}
}
