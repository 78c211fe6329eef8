/*
 * Turns app input into map actions. Start caches the input adapter, the camera controller and the
 * scene's UIManager, then subscribes ProcessAppInput. Events are dropped while input is locked or
 * a pointer is over UI. One-finger taps are raycast against all tokens to start a terrain or
 * entity tap action. One-finger drags feed ScrollMap and pinches feed ZoomMap, and each gesture
 * unhooks its handler on release.
 */
using UnityEngine;
using System;
using System.Linq;

public class MapInputResolver : GameProcess {

    MapContext ctx;

    bool bInputLocked = false;

    InputAdapter input;
    MapCameraController cameraController;
    UIManager              uiManager;

    /// <summary>
    /// While set, taps that hit a different token are ignored. Null allows all taps.
    /// </summary>
    Token _exclusiveToken = null;

    public MapInputResolver(MapContext mapContext) {
        ctx = mapContext;
    }

    public override void Start() {
        base.Start();
        input = ctx.app.inputAdapter;
        cameraController = ctx.viewProcesses.Get<MapCameraController>();
        input.OnAppInput += ProcessAppInput;
        // Start throws unless a scene object named UIManager with that component exists.
        uiManager = UnityEngine.GameObject.Find("UIManager").GetComponent<UIManager>();
    }

    void ProcessAppInput(AppInput evt) {
        if (bInputLocked || uiManager.DidAnyPointerHitUI()) {
            return;
        }
        if (evt is TouchTap && input.GetCurrentTouchesCount() == 1) {
            Vector3 screenspaceCoords = (Vector3)(evt as TouchTap).Position;
            Ray screenspaceRay = cameraController.mainCamera.ScreenPointToRay(screenspaceCoords);

            TokenRaycasting.RaycastResult tap = TokenRaycasting.RaycastTokenByScreenPoint(ctx.filter_allTokens.Get(),screenspaceRay);
            Token tokenTapped = tap.token;
            if (tap.hasHit) {
                if (_exclusiveToken != null && _exclusiveToken != tokenTapped) {
                    return;    
                }
                // A ground token with a box collider produces a terrain tap at the hit point. A
                // CameraRestrict token starts no action, though the tap sound still plays.
                if (tokenTapped.tags.Contains("Ground") && tokenTapped.GetCollider() is BoxCollider) {
                    new MapAction_HandleTerrainTokenTap(ctx, tap.tokenPt).Start();
                }
                else if (!tokenTapped.tags.Contains("CameraRestrict")) {
                    new MapAction_HandleEntityTokenTap(ctx, tokenTapped).Start();
                }
                SoundManager.PlaySound("TapOnMap");
            }
        }
        if (evt is TouchMove && input.GetCurrentTouchesCount() == 1) {
            TouchMove touchMove = evt as TouchMove;
            // The handler stays attached for the whole drag, so each gesture update scrolls the
            // camera.
            touchMove.OnUpdate += ScrollMap;
            touchMove.OnRelease += (AppInput e) =>
            {
                touchMove.OnUpdate -= ScrollMap;
            };
        }
        if (evt is TouchZoom) {
            TouchZoom touchZoom = evt as TouchZoom;
            touchZoom.OnUpdate += ZoomMap;
            touchZoom.OnRelease += (AppInput e) =>
            {
                touchZoom.OnUpdate -= ZoomMap;
            };
        }
    }

    void ZoomMap(AppInput evt) {
        // Guards against gesture updates that arrive after Release.
        if (actionState == ActionState.Started) {
            TouchZoom touchZoom = evt as TouchZoom;
            // The pinch delta is negated and divided by 3.3, so a delta of 33 lowers the height by
            // 10 before the clamp.
            ctx.viewProcesses.Get<MapCameraController>().ZoomCamera(-touchZoom.Delta / 3.3f);
        }
    }

    void ScrollMap(AppInput evt) {
        if (actionState == ActionState.Started) {
            MapAction_ScrollCameraToToken scrollCameraAction = ctx.viewActions.Get<MapAction_ScrollCameraToToken>();
            if (scrollCameraAction != null) {
                // A manual drag cancels a running scroll-to-token action first, so the two do not
                // move the camera at once.
                scrollCameraAction.Terminate();
            }
            TouchMove touchMove = evt as TouchMove;
            ctx.viewProcesses.Get<MapCameraController>().ScrollCamera(touchMove.Delta);
        }
    }

    protected override void Release() {
        if (actionState == ActionState.Started) {
            input.OnAppInput -= ProcessAppInput;
        }
        base.Release();
    }

    public void LockInput() {
        bInputLocked = true;
    }

    public void UnlockInput() {
        bInputLocked = false;
    }

    public void SetExclusiveToken(Token token) {
        _exclusiveToken = token;
    }
}
