/*
 * Plays a corridor's transition animation from start to end and moves the dungeon camera with its
 * dummy named "Camera". It finishes when playback completes, and Terminate stops playback if Start
 * already ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_AnimateTransitionCamera : GameAction
{
    DungeonContext _ctx;
    DungeonCorridor _corridor;
    DungeonCameraController _camera;
    TransitionViewController _view;

    public DungeonAction_AnimateTransitionCamera(DungeonContext ctx, DungeonCorridor corridor, float speedFactor)
    {
        _ctx = ctx;
        _corridor = corridor;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.processes.Get<DungeonCameraController>();
        _view = _ctx.processes.Get<DungeonFlowResolver>().GetTransitionController(_corridor);

        Dictionary<string, Action<Transform>> dummies = new Dictionary<string, Action<Transform>>();
        dummies.Add("Camera", Handle_CameraUpdate);
        _view.Play(0.0f, 1.0f, dummies, Finish);
    }

    public override void Terminate()
    {
        if (_view != null)
        {
            _view.StopPlaying();
        }
        base.Terminate();
    }

    void Handle_CameraUpdate( Transform cam )
    {
        // Uses the same −90° local yaw offset as the room camera action, so both animation kinds
        // feed the camera in one convention.
        _camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0, -90, 0)));
    }
}
