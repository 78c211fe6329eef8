/*
 * Walks the hero token along a NavMesh path to a target point, driven by the application's update
 * event. Start computes the path and may cancel the move, passing the event to MapEventsResolver,
 * when the move points back into an active encounter or blocker trigger the hero stands in.
 * Otherwise it spawns a path visual. Each update advances a normalized position along the path,
 * moves and turns the token, and reveals fog of war around it, finishing at the end. Release
 * unsubscribes and destroys the visual.
 */
using UnityEngine;

internal class MapAction_MoveHeroToPoint : GameAction
{
    const float _approachThreshold = 1;
    /// <summary>
    /// Largest angle in degrees between the trigger-to-hero direction and the move direction that
    /// still lets the hero step out of a trigger; above 90 the move heads back toward the trigger
    /// centre.
    /// </summary>
    const float _encounterValidEscapeAngle = 90;
    const float _defaultMovementSpeed = 0.23f;

    MapContext _ctx;

    Vector3 _target;
    float _speed;

    Token _heroToken;
    Vector3 _from;
    Vector3 _to;
    NavMeshPath _path;
    float _pathLength;
    float[] _pathLengths;
    /// <summary>
    /// Runs from 0 at the path start to 1 at its end; advanced by _pathVelocity each frame.
    /// </summary>
    float _pathPosition;
    float _pathVelocity;
    MapPathController _pathControl;

    public MapAction_MoveHeroToPoint(MapContext ctx, Vector3 target) : this(ctx, target, _defaultMovementSpeed)
    {
    }

    public MapAction_MoveHeroToPoint(MapContext ctx, Vector3 target, float speed)
    {
        _ctx = ctx;
        _target = target;
        _speed = speed;
    }

    public override void Start()
    {
        base.Start();

        // hero token should be found here, not in constructor, because map entities are reloaded every time map context starts up
        _heroToken = _ctx.heroToken;

        _ctx.app.unityApplication.OnUpdate += Update;

        // A failed path leaves _path null, which also sends the code below to its Finish branch.
        if (!CalculateNavMeshPath())
        {
            Finish();
        }

        // At least two corners are needed for a first movement segment and for the path visual.
        if (_path != null && _path.corners.Length > 1)
        {
            // Handle triggers captured by hero
            var heroOccupiedTriggers = _ctx.viewProcesses.Get<MapTriggersSpectator>().GetCurrentTriggersOccupiedByHero();
            Vector3 firstMovementVector = _path.corners[1] - _path.corners[0];

            foreach (Trigger trigger in heroOccupiedTriggers)
            {
                Entity linkedEnt = _ctx.entities.GetOutterEntity<Entity>(trigger);
                Vector3 p1 = _heroToken.position;
                Vector3 p0 = trigger.GetCfg().location.position;

                // The encounter check measures against the straight line from sampled start to
                // sampled end (_to - _from), while the blocker check uses only the first path
                // segment.
                if (linkedEnt != null && linkedEnt is MapEncounter && (linkedEnt as MapEncounter).IsActive(_ctx))
                {
                    // Example: hero east of the trigger centre with the move heading west gives an
                    // angle near 180, above 90, so the encounter is handled instead of the hero
                    // walking off.
                    if (Vector3.Angle(p1 - p0, _to - _from) > _encounterValidEscapeAngle)
                    {
                        _ctx.viewProcesses.Get<MapEventsResolver>().Handle_Encounter(linkedEnt as MapEncounter);
                        Finish();
                        return;
                    }

                }
                else if (linkedEnt != null && linkedEnt is MapBlocker &&
                         Vector3.Angle(p1 - p0, firstMovementVector) > _encounterValidEscapeAngle)
                {

                    _ctx.viewProcesses.Get<MapEventsResolver>().Handle_Blocker(linkedEnt as MapBlocker);
                    Finish();

                    return;
                }
            }

            // The path visual also supplies hero positions to Update, so Update relies on it once
            // the action has a path.
            _pathControl = GameObjectCache.Instantiate(Resources.Load("MapPath") as GameObject).GetComponent<MapPathController>();
            _pathControl.SetPath(_path.corners);
        }
        else
        {
            Finish();
        }
    }

    bool CalculateNavMeshPath()
    {
        _from = _heroToken.position;
        // Both ends are set to height 1, then snapped to the NavMesh within 15 units on area mask
        // 1.
        _from.y = 1;
        _to = _target;
        _to.y = 1;

        _path = new NavMeshPath();

        NavMeshHit fromInfo;
        bool fromSucceed = NavMesh.SamplePosition(_from, out fromInfo, 15.0f, 1);
        NavMeshHit toInfo;
        bool toSucceed = NavMesh.SamplePosition(_to, out toInfo, 15.0f, 1);

        // The sampled positions replace the raw ones even when sampling failed; the success flags
        // below decide whether a path is computed from them.
        _from = fromInfo.position;
        _to = toInfo.position;

        if (fromSucceed && toSucceed && NavMesh.CalculatePath(_from, _to , 1, _path))
        {
            _pathLength = 0;
            // One length per segment: n corners give n-1 segments.
            _pathLengths = new float[_path.corners.Length - 1];

            for (int i = 0; i < _pathLengths.Length; ++i)
            {
                _pathLengths[i] = (_path.corners[i + 1] - _path.corners[i]).magnitude;
                _pathLength += _pathLengths[i];
            }

            // Example: speed 0.23 on a 46-unit path gives 0.23/46*100 = 0.5 per second, so
            // _pathPosition reaches 1 after 2 seconds; the hero covers speed*100 units per second
            // whatever the path length.
            _pathVelocity = _speed/_pathLength*100;
            _pathPosition = 0;
        }
        else
        {
            _path = null;
        }

        return _path != null;
    }

    void Update()
    {
        // Ignores frames outside the Started state, since the handler can still be attached then.
        if (actionState != ActionState.Started)
        {
            return;
        }

        _pathPosition += _pathVelocity*Time.deltaTime;

        Vector3 newPosition = _pathControl.UpdateHeroPositionOnPath(_pathPosition);
        Vector3 oldPosition = _heroToken.position;

        // A zero vector from the path controller is treated as no position, leaving the token and
        // its rotation unchanged.
        if (newPosition != Vector3.zero)
        {
            _heroToken.position = newPosition;
            _heroToken.rotation = Quaternion.LookRotation((newPosition - oldPosition).normalized);
        }

        _ctx.fogOfWar.PostMaskCircleBounded(newPosition, 1);

        // The position can overshoot 1 on the last frame; reaching or passing 1 resets the
        // rotation and finishes.
        if (_pathPosition >= 1)
        {
            _heroToken.rotation = Quaternion.identity;
            Finish();
        }
    }

    protected override void Release()
    {
        // The subscription and path visual are only undone while the state is Started.
        if (actionState == ActionState.Started)
        {
            if (_pathControl != null)
            {
                GameObjectCache.Destroy(_pathControl.gameObject);
            }

            _ctx.app.unityApplication.OnUpdate -= Update;
        }

        base.Release();
    }
}
