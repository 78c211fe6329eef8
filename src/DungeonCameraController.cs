using UnityEngine;

/// <summary>
/// Owns the dungeon's main camera: the stages and camera actions place it through
/// SetCameraLocation; the shadow camera of the scene follows the room being viewed.
/// </summary>
public class DungeonCameraController : GameProcess
{
    /// <summary>
    /// Offset of the shadow camera from the point it looks at.
    /// </summary>
    private static readonly Vector3 ShadowCameraOffset = new Vector3(0f, 40f, -20f);

    private Camera camera;
    public Camera mainCamera { get { return camera; } }

    private Transform tfmCamera;
    private bool createdCamera;

    public DungeonCameraController(DungeonContext ctx)
    {
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Takes the scene's "DungeonCamera" when the level has one, else makes it under the "Cameras"
    /// root node.
    /// </summary>
    public void Init()
    {
        GameObject cameraObject = GameObject.Find("DungeonCamera");
        if (cameraObject == null)
        {
            GameObject cameraNode = UnityUtils.GetOrCreateRootNode("Cameras");
            cameraObject = new GameObject("DungeonCamera");
            cameraObject.transform.parent = cameraNode.transform;
            createdCamera = true;
        }

        camera = cameraObject.GetComponent<Camera>();
        if (camera == null)
        {
            camera = cameraObject.AddComponent<Camera>();
        }
        tfmCamera = camera.transform;
        Camera.SetupCurrent(camera);
    }

    public void SetupCamera(float fov, float near, float far)
    {
        camera.fov = fov;
        camera.nearClipPlane = near;
        camera.farClipPlane = far;
    }

    public void SetCameraLocation(Vector3 position, Quaternion rotation)
    {
        tfmCamera.position = position;
        tfmCamera.rotation = rotation;
    }

    public void SetFarClippingPlane(float far)
    {
        camera.farClipPlane = far;
    }

    /// <summary>
    /// Points the scene's "ShadowCamera", if any, at the given place.
    /// </summary>
    public void SetupShadowCamera(Vector3 position)
    {
        GameObject shadowCamera = GameObject.Find("ShadowCamera");
        if (shadowCamera == null)
            return;

        shadowCamera.transform.position = position + ShadowCameraOffset;
        shadowCamera.transform.LookAt(position);
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started && createdCamera && camera != null)
        {
            MonoBehaviour.Destroy(camera.gameObject);
        }
        camera = null;
        tfmCamera = null;
        base.Release();
    }
}
