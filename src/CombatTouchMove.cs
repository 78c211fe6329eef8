/*
 * Follows one finger drag that starts on a hero. Each frame it re-raycasts under the finger to
 * find a target, then colours the source, the hovered actor and a connecting line by their
 * alignment. On release it orders an attack on the hovered actor or a move to the last ground
 * point. The constructor subscribes to the touch's update and release and to the app's per-frame
 * update. Finish removes these subscriptions, frees the source in touchedActors, destroys the line
 * and raises OnFinish, which CombatInputResolver uses to drop the drag from its list.
 */
using System;
using UnityEngine;



public class CombatTouchMove
{
    public event Action<CombatTouchMove> OnFinish;

    private CombatInputResolver _inputResolver;
    private ActorsResolver _actorsResolver;
    private TouchMove _moveEvent;
    private Actor _sourceActor;
    private Actor _hoveredActor;
    private Vector3 _last3DPosition;
    private Vector3 _lineBeginning;
    private Vector3 _lineEnding;
    private LineController _lineController;
    private SlowMotion.Config _sloMoCfg;

    /// <summary>
    /// The drag is aborted only when no actor lies under the touch. An actor already dragged by
    /// another finger, or one that isn't controllable, leaves sourceActor null.
    /// </summary>
    public CombatTouchMove(CombatInputResolver inputResolver, ActorsResolver actorsResolver, TouchMove moveEvent)
    {
        _inputResolver = inputResolver;
        _actorsResolver = actorsResolver;

        _moveEvent = moveEvent;
        _moveEvent.OnUpdate += UpdateInput;
        _moveEvent.OnRelease += Release;

        _actorsResolver.ctx.app.unityApplication.OnUpdate += Update;

        GameObject lineObj = GameObjectCache.Instantiate(_inputResolver.lineObjectPrefab);
        _lineController = lineObj.GetComponent<LineController>();
        _lineController.SetAlignment(ActorAlignment.NONE);

        Actor[] touchActors = CombatInputResolver.CollectActorsOnCameraRay(_actorsResolver.ctx, _moveEvent.Position);

        Actor touchStartActor = _inputResolver.IdentifyProperActorForMove(touchActors, null);
        if (null != touchStartActor)
        {
            if (!_inputResolver.touchedActors.Contains(touchStartActor) && _actorsResolver.controllables.Contains(touchStartActor))
            {
                sourceActor = touchStartActor;
                _inputResolver.touchedActors.Add(sourceActor);
            }
        }

        if (null == touchStartActor)
        {
            Abort();
        }
    }

    public Actor sourceActor
    {
        get { return _sourceActor; }
        // Resets the highlight of the old source and hover to NONE, then recolours the new pair.
        private set
        {
            SetSelectionVisuals(ActorAlignment.NONE);
            _sourceActor = value;
            UpdateSelectionVisuals();
        }
    }

    public Actor hoveredActor
    {
        get { return _hoveredActor; }
        // Uses the same reset-then-recolour as sourceActor.
        private set
        {
            SetSelectionVisuals(ActorAlignment.NONE);
            _hoveredActor = value;
            UpdateSelectionVisuals();
        }
    }

    /// <summary>
    /// OnFinish runs last, after all cleanup, so a listener sees a fully finished drag.
    /// </summary>
    private void Finish()
    {
       _actorsResolver.ctx.app.unityApplication.OnUpdate -= Update;

        _moveEvent.OnUpdate -= UpdateInput;
        _moveEvent.OnRelease -= Release;

        if (null != sourceActor)
        {
            _inputResolver.touchedActors.Remove(sourceActor);
            sourceActor = null;
        }
        hoveredActor = null;

        if (null != _lineController)
        {
            _lineController.HideLine();
            GameObjectCache.Destroy(_lineController.gameObject);
            _lineController = null;
        }

        if (null != OnFinish)
        {
            OnFinish(this);
        }
    }
    
    public void Abort()
    {
        Finish();
    }

    private void UpdateLineCoords()
    {
        // An end without an actor falls on the last ground point under the finger, which is
        // Vector3.zero until the first UpdateInput.
        _lineBeginning = null != sourceActor ? sourceActor.GetView().dummies.feetsDummy.position : _last3DPosition;
        _lineEnding = null != hoveredActor ? hoveredActor.GetView().dummies.feetsDummy.position : _last3DPosition;
    }

    /// <summary>
    /// Stops updating entirely once the source is no longer controllable. The line shows only when
    /// there is a source and the finger isn't over that same source; with no hovered actor, the far
    /// end is sized by targetSelectionRadiusMultiplier.
    /// </summary>
    public void Update()
    {
        if (null != sourceActor)
        {
            if (!_actorsResolver.controllables.Contains(sourceActor))
                return;

            Actor[] touchActors = CombatInputResolver.CollectActorsOnCameraRay(_actorsResolver.ctx, _moveEvent.Position);
            Actor touchActor = _inputResolver.IdentifyProperActorForMove(touchActors, sourceActor);
            if (touchActor != hoveredActor)
            {
                hoveredActor = touchActor;
            }
        }

        UpdateLineCoords();

        if (null != sourceActor && hoveredActor != sourceActor)
        {
            _lineController.ShowLine(_lineBeginning, _lineEnding);

            _lineController.SetEndpointsScale(
                sourceActor.GetState().reference.selectionSize,
                null == hoveredActor ? App.Instance().conf.combat.targetSelectionRadiusMultiplier : hoveredActor.GetState().reference.selectionSize);
        }
        else
        {
            _lineController.HideLine();
        }
    }

    /// <summary>
    /// Ignores every event except this drag's own move and stores its ground point on the y = 0
    /// plane.
    /// </summary>
    public void UpdateInput(AppInput evt)
    {
        var move = evt as TouchMove;
        if (null == move || move != _moveEvent)
        {
            return;
        }

        _last3DPosition = CombatInputResolver.Screen2Ground3D(_moveEvent.Position);
    }

    /// <summary>
    /// The order is sent only while the source is alive and controllable; a missing or dead hovered
    /// actor turns the order into a move to the last ground point. The drag finishes either way.
    /// </summary>
    public void Release(AppInput evt)
    {
        if (null != sourceActor && sourceActor.isAlive && _actorsResolver.controllables.Contains(sourceActor))
        {
            if (null != hoveredActor && hoveredActor.isAlive)
            {
                _inputResolver.SendToAttack(sourceActor, hoveredActor);
            }
            else
            {
                _inputResolver.SendToPoint(sourceActor, _last3DPosition);
            }
        }
        Finish();
    }

    /// <summary>
    /// The colour is NEUTRAL when nothing is hovered and the source-to-hover alignment otherwise;
    /// nothing is coloured without a source.
    /// </summary>
    private void UpdateSelectionVisuals()
    {
        ActorAlignment alignment = ActorAlignment.NONE;

        if (null == sourceActor)
        {
            return;
        }

        if (null == hoveredActor)
        {
            alignment = ActorAlignment.NEUTRAL;
        }
        else
        {
            alignment = _actorsResolver.GetAlignment(sourceActor, hoveredActor);
        }

        SetSelectionVisuals(alignment);
    }

    private void SetSelectionVisuals(ActorAlignment alignment)
    {
        if (null != sourceActor)
        {
            sourceActor.GetView().SetSelectionType(alignment);
        }
        if (null != hoveredActor)
        {
            hoveredActor.GetView().SetSelectionType(alignment);
        }
        if (null != _lineController)
        {
            _lineController.SetAlignment(alignment);

        }
    }

}
