/*
 * Drives the dungeon camera from an intro animation. On start it fetches the room's intro view
 * controller from the flow resolver and plays it. On each update of the animated "Camera"
 * transform, the camera controller is moved to match. The playback's completion callback finishes
 * the action, and terminating early stops playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IntroViewController : AnimatedDummies
{
    public IntroViewController()
    {
    }
}

public class DungeonAction_AnimateIntroCamera : GameAction
{
    private DungeonContext _ctx;
    private DungeonRoom _room;

    private DungeonCameraController _camera;
    private IntroViewController _view;
    
    public DungeonAction_AnimateIntroCamera(DungeonContext ctx, DungeonRoom room, float speedFactor)
    {
        _ctx = ctx;
        _room = room;
    }

    public override void Start()
    {
        base.Start();
        _camera = _ctx.processes.Get<DungeonCameraController>();
        
        _view = _ctx.processes.Get<DungeonFlowResolver>().GetIntroViewController(_room);

        // The key names the animated object whose transform updates are routed to
        // Handle_CameraUpdate.
        var cameraHandlers = new Dictionary<string, Action<Transform>>
        {
            {"Camera", Handle_CameraUpdate},
        };
        // Finish is passed as the completion callback, so the action ends when playback ends.
        _view.Play(0, 1, cameraHandlers, Finish);
    }
    
    private void Handle_CameraUpdate(Transform cam)
    {
        // The animated rotation is turned by -90 degrees about Y before it is applied to the
        // camera.
        _camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0, -90, 0)));    
    }

    public override void Terminate()
    {
        // _view is still null if Terminate runs before Start has assigned it.
        if (_view != null)
        {
            _view.StopPlaying();   
        }

        base.Terminate();
    }
}
