using UnityEngine;

// This is the "map marker" script. It controls a screen-constrained gui (like a spinner), which always points at given
// Vector3. Can be used as a mission marker or something.


public class UIObjectLocator : MonoBehaviour 
{
	public string markerPrefabName;
	
	// should be pointed outside. Semi-realtime data
	private App _app;
	
	// size of viewport, where the icon operates
	public Rect limitRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	
	// depth of marker icon
	public float depth = 100.0f;
	
	// reference to marker object
	private GameObject _markerObject;
	
	private Vector3 _viewportCenter;
	
	private MapCameraController _camController;
	
	/// <summary>
	/// Must be called before Update does anything. limitRect.center is captured here, so later
	/// changes to limitRect are not followed.
	/// </summary>
	public void Init(App app)
	{
		_app = app;
		_viewportCenter = limitRect.center;
		_camController = _app.mapCtx.viewProcesses.Get<MapCameraController>();
	}
	
	void Update () 
	{
		if(_app == null || ! _app.mapCtx.started)
			return;
		if(_camController == null || _camController.mainCamera == null)
			return;
		Camera cam = _camController.mainCamera;
		
		// get target marker position
		Vector3 target = _app.coreCtx.missionManager.GetMarkerPosition();
		// Vector3.zero means no target, so a target exactly at the world origin also hides the
		// marker.
		if(target.Equals(Vector3.zero))
		{
			RemoveMarker();
			return;
		}
		// convert it to cameras viewport space
		Vector3 targetScreen = cam.WorldToViewportPoint(target);
		
		// if the target is behind the camera, we need to correct the point to mirror it (so it would appear mirrored along the view direction)
		if(targetScreen.z < 0)
		{
			// Negates all components, so x and y are mirrored about viewport (0,0) and z becomes
			// positive.
			targetScreen *= -1.0f;
		}
		
		// if target is inside the rect, real marker is not needed
		if(limitRect.Contains(targetScreen))
		{
			RemoveMarker();
			return;
		}
		
		Quaternion rotation = Quaternion.identity;
		
		Vector3 markerPos = GetWorldMarkerPosition(targetScreen - _viewportCenter, out rotation);
		ShowMarker(markerPos, rotation);
	}
	
	// Hides marker
	private void RemoveMarker()
	{
		if(_markerObject == null)
			return;
		
		if(_markerObject.active)
			_markerObject.SetActiveRecursively(false);
	}
	
	// Converts target position in viewport space into world space position on UI
	private Vector3 GetWorldMarkerPosition(Vector3 toTarget, out Quaternion rotation)
	{
		// Move toTarget to [0, 0]
		toTarget.z = 0;
		// limit marker pos by the limitrect
		float boxfactorh = limitRect.width / 2.0f;
		float boxfactorv = limitRect.height / 2.0f;
		
		float tVecAbsH = Mathf.Abs(toTarget.x);
		float tVecAbsV = Mathf.Abs(toTarget.y);
		
		float hdelta = tVecAbsH - boxfactorh;
		float vdelta = tVecAbsV - boxfactorv;
		
		hdelta = (hdelta > 0) ? hdelta: 0;
		vdelta = (vdelta > 0) ? vdelta: 0;
		
		// Scales the offset onto the rect edge on the axis that overshoots more. Example: a
		// full-screen rect and an offset of (1.0, 0.2) give a factor of 0.5, so the marker is at
		// (1.0, 0.6).
		float factor = (hdelta > vdelta) ? (boxfactorh / tVecAbsH) : (boxfactorv / tVecAbsV);
		
		Vector3 boxTarget = toTarget * factor;
		
		Vector3 location = _viewportCenter + boxTarget;
		// The z value is the distance from the UI camera used by ViewportToWorldPoint.
		location.z = depth;
		
		// app's UICamera is here! we move it in viewport space by now
		rotation = Quaternion.LookRotation(toTarget.normalized, - Vector3.forward);
		return _app.uiCamera.ViewportToWorldPoint(location);
	}
	
	// visualizes marker in newPosition. If there was no marker in the scene will instantiate one
	private void ShowMarker(Vector3 newPosition, Quaternion newRotation)
	{ 
		if(_markerObject == null)
		{
			// Instantiated once and then only hidden or shown; if loading fails, it is retried on
			// each frame the marker is needed.
			_markerObject = AssetBundlesUtils.LoadAndInstantiatePrefab(this.markerPrefabName);
			if(_markerObject == null)	// something goes wrong
				return;		
		}
		
		if(! _markerObject.active)
			_markerObject.SetActiveRecursively(true);
		
		// Setting new marker pos & rotation
		_markerObject.transform.position = newPosition;
		_markerObject.transform.rotation = newRotation;
	}
}
