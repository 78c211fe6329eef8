/*
 * Drives the dungeon camera from a room's animated dummy. On Start it asks the room's view
 * controller to play a segment of its animation, and on each dummy update it copies that dummy's
 * pose to the camera. The direction chooses which part of the animation plays. The action finishes
 * when the view reports playback done, and Terminate stops playback early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_AnimateRoomCamera : GameAction
{
    /// <summary>
    /// Selects the playback range in Start: the From values play 0–0.5, the To values play 0.5–1,
    /// and IntroTutorial plays 0–1 with the extra "intro" argument.
    /// </summary>
    public enum Direction
    {
        FromTransitionCorridor = 0,
        ToTransitionCorridor = 1,
        FromIntroCorridor = 2,
        ToJoiningRoom = 3,
        FromJoiningRoom = 4,
		IntroTutorial = 5,
    }

    DungeonContext _ctx;
    DungeonRoom _room;
    DungeonCameraController _camera;
    string _dummy;
    DungeonAction_AnimateRoomCamera.Direction _direction;
    RoomViewController _view;
    

    public DungeonAction_AnimateRoomCamera(string dummy, DungeonContext ctx, DungeonRoom room, DungeonAction_AnimateRoomCamera.Direction direction, float speedFactor)
    {
        _ctx = ctx;
        _room = room;
        _direction = direction;
        _dummy = dummy;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.processes.Get<DungeonCameraController>();
        _view = _ctx.processes.Get<DungeonFlowResolver>().GetRoomController(_room);

        // Keyed by the dummy name passed to the constructor, so only that dummy feeds the camera.
        Dictionary<string, Action<Transform>> dummies = new Dictionary<string, Action<Transform>>();
        dummies.Add(_dummy, Handle_CameraUpdate);
        if(_direction == DungeonAction_AnimateRoomCamera.Direction.FromTransitionCorridor || _direction == DungeonAction_AnimateRoomCamera.Direction.FromIntroCorridor || _direction == DungeonAction_AnimateRoomCamera.Direction.FromJoiningRoom)
        {
            _view.Play(0.0f, 0.5f, dummies, Finish );
        }
		else if(_direction == DungeonAction_AnimateRoomCamera.Direction.ToTransitionCorridor || _direction == DungeonAction_AnimateRoomCamera.Direction.ToJoiningRoom)
        {
            _view.Play(0.5f, 1.0f, dummies, Finish);
        }
		else if (_direction == DungeonAction_AnimateRoomCamera.Direction.IntroTutorial)
		{
			_view.Play(0.0f, 1.0f, dummies, Finish, "intro");
		}
	}

    private void Handle_CameraUpdate(Transform cam)
    {
        // Post-multiplying by a −90° yaw turns the camera about the dummy's own up axis before the
        // pose is applied.
        _camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0, -90, 0)));
    }

    public override void Terminate()
    {
        // _view is only set in Start, so terminating an action that never started skips
        // StopPlaying.
        if (_view != null)
        {
            _view.StopPlaying();
        }
        base.Terminate();
    }
}
