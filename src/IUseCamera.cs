using UnityEngine;

/// <summary>
/// An object that renders with a camera
/// </summary>
public interface IUseCamera
{
	/// <summary>
	/// The parameterless overload leaves choosing the camera to the implementation.
	/// </summary>
	void SetCamera();
	void SetCamera(Camera c);
	Camera RenderCamera { get; set; }
}
