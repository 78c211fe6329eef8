/*
 * Drives the map camera. Init spawns the camera from a prefab and hooks Update into the
 * application's per-frame callback, and Release unhooks it and destroys the camera object. Each
 * frame the camera follows a locked token if there is one, glides on leftover scroll inertia, and
 * is then clamped by ApplyRestrictions. Callers move it with ScrollCamera, ZoomCamera and
 * TeleportCameraToPoint, or pin it with the LockCameraOnToken methods. The viewed ground point is
 * the camera position minus SpectatingOffsetX/Z, and both the clamp and GetGroundPosition depend
 * on that.
 */
using UnityEngine;

public class MapCameraController : GameProcess {
    /// <summary>
    /// Both limits are 80, so the clamp in ApplyRestrictions sets SpectatingHeight_Cur back to 80
    /// after every ZoomCamera call.
    /// </summary>
    public const float SpectatingHeight_Min = 80f;
    public const float SpectatingHeight_Max = 80f;

    public float SpectatingHeight_Cur = SpectatingHeight_Max;
    public float SpectatingOffsetX = 0f;
    public float SpectatingOffsetZ = 90f;
    public float FOV = 30f;
    public float ScrollingSensitivity = 0.5f;

    /// <summary>
    /// Seconds of glide left after a scroll. ScrollCamera sets it to 0.2 and Update subtracts frame
    /// time, so the per-frame step shrinks to zero.
    /// </summary>
    private float inertionFactor = 0f;
    /// <summary>
    /// Smoothed scroll direction, scaled to length 0.5 by ScrollCamera and applied by Update.
    /// </summary>
    private Vector2 inertion = Vector2.zero;

    /// <summary>
    /// Box whose world x/z bounds limit the ground point. Null means no horizontal limit.
    /// </summary>
    private BoxCollider restrictionsCollider;

    private MapContext ctx;

    private Camera camera;
    public Camera mainCamera { get { return camera; } }

    private Transform tfmCamera;

    /// <summary>
    /// Token that Update follows. ReleaseFocus clears it, and so does the token's OnDestroy.
    /// </summary>
    private Token focusedToken;
    /// <summary>
    /// While true, ScrollCamera and TeleportCameraToPoint return early, so the camera stays on the
    /// locked token.
    /// </summary>
    private bool forcedLock;

    public MapCameraController(MapContext mapContext) {
        this.ctx = mapContext;
    }

    public override void Start() {
        base.Start();
    }

    /// <summary>
    /// Creates camera and tfmCamera, which every other method uses, and subscribes Update. It must
    /// run before any scroll, zoom or follow call.
    /// </summary>
    public void Init() {
        GameObject cameraNode = UnityUtils.GetOrCreateRootNode("Cameras");
        GameObject mapCameraObject = UnityUtils.InstantiatePrefabAsChild(cameraNode, (GameObject)Resources.Load("Entities/Map/Cameras/MapCamera"), "MapCamera");
        UIObjectLocator mapCameraLocator = mapCameraObject.GetComponent<UIObjectLocator>();
        if (mapCameraLocator != null)
            mapCameraLocator.Init(ctx.app);
        this.camera = mapCameraObject.GetComponent<Camera>();
        camera.fov = FOV;
        camera.nearClipPlane = UnityApplication.GetInstance().Android_CameraNearPlane;
        tfmCamera = camera.transform;
        tfmCamera.position = new Vector3(30, 100, 30);
        Camera.SetupCurrent(camera);
        ctx.app.unityApplication.OnUpdate += Update;
    }

    /// <summary>
    /// Teardown runs only once the process has reached Started. It removes the frame hook, detaches
    /// from the followed token's OnDestroy, and destroys the camera.
    /// </summary>
    protected override void Release() {
        if (actionState == ActionState.Started) {
            ctx.app.unityApplication.OnUpdate -= Update;
            ReleaseFocus();
            MonoBehaviour.Destroy(camera.gameObject);
        }
        base.Release();
    }

    private void Update() {
        // Places the camera at the token's x/z plus the offsets and at the current height, then
        // aims it at the token.
        if (focusedToken != null) {
            Transform focusedTokenTransform = focusedToken.GetTransform();
            tfmCamera.localPosition = new Vector3(
                    focusedTokenTransform.position.x + SpectatingOffsetX,
                    SpectatingHeight_Cur,
                    focusedTokenTransform.position.z + SpectatingOffsetZ
                );
            tfmCamera.LookAt(focusedTokenTransform);
        }

        if (camera.nearClipPlane != UnityApplication.GetInstance().Android_CameraNearPlane) {
            camera.nearClipPlane = UnityApplication.GetInstance().Android_CameraNearPlane;
        }

        // With inertia length 0.5 and sensitivity 0.5, the first frame at 60 fps leaves a factor
        // of about 0.184, which moves the camera about 0.046 units. Each later frame moves it
        // less.
        if (inertionFactor > 0) {
            inertionFactor -= Time.deltaTime;
            tfmCamera.position = new Vector3(
                    tfmCamera.position.x + inertion.x * ScrollingSensitivity * inertionFactor,
                    SpectatingHeight_Cur,
                    tfmCamera.position.z + inertion.y * ScrollingSensitivity * inertionFactor
                );
        }

        // Runs last so that both the follow move and the inertia move are clamped.
        ApplyRestrictions();
    }

    void ApplyRestrictions() {
        SpectatingHeight_Cur = Mathf.Clamp(SpectatingHeight_Cur, SpectatingHeight_Min, SpectatingHeight_Max);
        if (restrictionsCollider != null) {
            Bounds cameraMovementBounds = restrictionsCollider.bounds;
            Vector3 currentPosition = tfmCamera.position;
            // Clamps the ground point rather than the camera, then adds the offset back. Example:
            // offset Z 90, bounds z in [0,50], camera z 200 gives ground z 110, clamped to 50, so
            // the camera z becomes 140.
            currentPosition.x = Mathf.Clamp(currentPosition.x - SpectatingOffsetX, cameraMovementBounds.min.x, cameraMovementBounds.max.x) + SpectatingOffsetX;
            currentPosition.y = SpectatingHeight_Cur;
            currentPosition.z = Mathf.Clamp(currentPosition.z - SpectatingOffsetZ, cameraMovementBounds.min.z, cameraMovementBounds.max.z) + SpectatingOffsetZ;
            tfmCamera.position = currentPosition;
        }
    }

    public void SetRestrictions(BoxCollider restrictionsCollider) {
        this.restrictionsCollider = restrictionsCollider;
    }

    /// <summary>
    /// Reverses the offset placement and returns the point on y=0 under view. MapOrdersResolver
    /// teleports to this point to end a follow.
    /// </summary>
    public Vector3 GetGroundPosition() {
        return new Vector3(
                    tfmCamera.position.x - SpectatingOffsetX,
                    0f,
                    tfmCamera.position.z - SpectatingOffsetZ
                );
    }

    /// <summary>
    /// Ignored under a forced lock. Otherwise it ends any follow before moving. The tfmCamera check
    /// covers calls made before Init.
    /// </summary>
    public void TeleportCameraToPoint(Vector3 point) {
        if (forcedLock) {
            return;
        }
        ReleaseFocus();
        if( tfmCamera == null ) {
            return;
        }
        tfmCamera.localPosition = new Vector3(
                point.x + SpectatingOffsetX,
                SpectatingHeight_Cur,
                point.z + SpectatingOffsetZ
            );
        tfmCamera.LookAt(point);
        ApplyRestrictions();
    }

    /// <summary>
    /// Adds delta to the height and then clamps it to the height limits.
    /// </summary>
    public void ZoomCamera(float delta) {
        SpectatingHeight_Cur += delta;
        ApplyRestrictions();
    }

    /// <summary>
    /// Unsubscribes from the old token before dropping it, so destroying that token later cannot
    /// clear a newer focus. Also clears the forced lock.
    /// </summary>
    private void ReleaseFocus() {
        if (focusedToken != null)
            focusedToken.OnDestroy -= OnFocusedTokenDestroyed;
        focusedToken = null;
        forcedLock = false;
    }

    /// <summary>
    /// Calls ReleaseFocus first, so only one token carries the handler at a time. A null token just
    /// stops the follow.
    /// </summary>
    public void LockCameraOnToken(Token token) {
        ReleaseFocus();
        focusedToken = token;
        if (token != null) {
            token.OnDestroy += OnFocusedTokenDestroyed;
        }
    }
    public void LockCameraOnTokenForced(Token token) {
        ReleaseFocus();
        focusedToken = token;
        if (token != null) {
            token.OnDestroy += OnFocusedTokenDestroyed;
        }
        // Set after ReleaseFocus because ReleaseFocus clears it.
        forcedLock = true;
    }

    public void UnforceLocking() {
        forcedLock = false;
    }

    /// <summary>
    /// Stops the follow once the token is destroyed. forcedLock keeps its value.
    /// </summary>
    private void OnFocusedTokenDestroyed() {
        focusedToken = null;
    }

    internal void ScrollCamera(Vector2 delta) {
        if (forcedLock) {
            return;
        }
        ReleaseFocus();
        tfmCamera.position = new Vector3(
                tfmCamera.position.x + delta.x * ScrollingSensitivity,
                SpectatingHeight_Cur,
                tfmCamera.position.z + delta.y * ScrollingSensitivity
            );
        // Blends 80% old and 20% new, then normalizes and halves the result. Example: from zero
        // inertia, delta (10,0) becomes (2,0), then (1,0), then (0.5,0).
        inertion = inertion * 0.8f + delta * 0.2f;
        inertion.Normalize();
        inertion = inertion * 0.5f;
        inertionFactor = 0.2f;

        ApplyRestrictions();
    }
}
