// Stand-in for the EZGUI UI package: places an object relative to the screen as seen by its render camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour, IUseCamera
{
	public Camera renderCamera;

	public void SetCamera()
	{
		SetCamera(renderCamera);
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { SetCamera(value); }
	}
}
