using UnityEngine;

/// <summary>
/// The camera that renders the shadows of the model viewer. Init hands it the camera now
/// showing the scene; from then on it keeps the same place, direction and field of view, so the
/// shadows are drawn for what that camera sees.
/// </summary>
public class ShadowController : MonoBehaviour
{
	private Camera _viewCamera;

	public void Init(Camera viewCamera)
	{
		_viewCamera = viewCamera;
		Follow();
	}

	private void LateUpdate()
	{
		Follow();
	}

	private void Follow()
	{
		if (_viewCamera == null)
		{
			return;
		}
		transform.position = _viewCamera.transform.position;
		transform.rotation = _viewCamera.transform.rotation;
		Camera own = GetComponent<Camera>();
		if (own != null)
		{
			own.fieldOfView = _viewCamera.fieldOfView;
		}
	}
}
