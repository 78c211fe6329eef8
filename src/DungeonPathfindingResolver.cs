/*
 * Builds pathfinding grids for each dungeon room and each agent radius, then answers position
 * queries for jumps, teleports, AOE centres and resurrection. CalculateAllLargeFields turns every
 * scene Collider2D into a static obstacle. For each room in the flow sequence it generates one
 * large field per distinct hero or monster agentSize, moves the camera to that room, and crops
 * each large field to the visible ground rectangle to make its narrow field. Queries choose the
 * current or next room's field by radius, add dynamic actor obstacles, and search through
 * PSContext, retrying with wider rings or fewer obstacles when an attempt fails. _fields must be
 * filled before any query.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class DungeonPathfindingResolver : GameProcess
{
    /// <summary>
    /// Passed as the size argument to every GenerateField call, so all fields built here share this
    /// value.
    /// </summary>
    public const float size_small = 0.3f;

    /// <summary>
    /// Pair of grids for one radius. large covers the room border area. narrow is a cropped copy
    /// limited to what the camera shows, and stays null until CalculateAllNarrowFieldsForRoom has
    /// run for the room.
    /// </summary>
    private class Field
    {
        public PSField large;
        public PSField narrow;
    }

    private DungeonContext ctx;

    private ActorsResolver _actorsResolver;

    /// <summary>
    /// Keyed by room id, then by agent radius. Lookups need an exact float match with a hero or
    /// monster agentSize.
    /// </summary>
    private Dictionary<string, Dictionary<float, Field>> _fields = new Dictionary<string, Dictionary<float, Field>>();

    /// <summary>
    /// Shared by every field generation. Entries are added and never removed here.
    /// </summary>
    private List<ObstaclePS> currentStaticObstacles = new List<ObstaclePS>();

    private PSContext _psContext = new PSContext();

    public DungeonPathfindingResolver(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    /// <summary>
    /// Static output buffer for GetBestPath, so it is shared across instances. It is cleared in
    /// Release.
    /// </summary>
    private static LinkedList<Vertex.Vector> tmpPath = new LinkedList<Vertex.Vector>();

    override public void Start()
    {
        _actorsResolver = ctx.processes.Get<ActorsResolver>();
		// Sets the search time budget: 0.018 when the FastPathfinding quality option is on,
		// otherwise 0.025.
		PathSearcher.MAX_WORK_TIME = ctx.app.quality.FastPathfinding ? 0.018f : 0.025f;
        base.Start();
    }

    protected override void Release()
    {
        base.Release();
        tmpPath.Clear();
    }

    // pathfinding -------------------------------

    private void EnableAllDungeonStaticObstacles()
    {
        // Each Collider2D found in the scene becomes a circle obstacle at its 2D position with its
        // radius.
        foreach (Collider2D col in UnityEngine.Object.FindObjectsOfType(typeof(Collider2D)))
        {
            ObstaclePS ob = new ObstaclePS(col.Get2DPosition(), col.GetRadius());
            currentStaticObstacles.Add(ob);
        }
    }

    private PSField GenerateField(Area border, float radius, float size)
    {
        // The border area's configured position and scale define the extent the field is computed
        // over.
        Vector2 borderPos = UnityUtils.CutYAxis(border.GetCfg().location.position);
        float borderScale = border.GetCfg().location.scale;

        return _psContext.CalculateField(borderPos, borderScale, radius, size, currentStaticObstacles);
    }

    public PSField GetSmallFieldByRadius(float radius, bool useLarge = false)
    {
        return GetSmallFieldByRadius(radius, useLarge, false);
    }

    public PSField GetSmallFieldByRadius(float radius, bool useLarge, bool useNextRoom)
    {
        string room = useNextRoom ? ctx.processes.Get<DungeonFlowResolver>().nextRoomId : ctx.processes.Get<DungeonFlowResolver>().currentRoomId;

        // Throws KeyNotFoundException if the room has no fields yet or if no field was built for
        // this exact radius.
        Field fieldInfo = _fields[room][radius];

        // Returns narrow unless useLarge is set or narrow has not been computed yet, in which case
        // large is returned.
        return useLarge || fieldInfo.narrow == null ? fieldInfo.large : fieldInfo.narrow;
    }

    public PSField GetSmallFieldForMinRadius(bool useLarge, bool useNextRoom)
    {
        string room = useNextRoom ? ctx.processes.Get<DungeonFlowResolver>().nextRoomId : ctx.processes.Get<DungeonFlowResolver>().currentRoomId;

        // Linear scan for the smallest radius key. For keys 0.5, 0.3 and 0.8 it picks 0.3. If the
        // room has no entries, fieldInfo stays null and the return line throws.
        float minRadius = float.PositiveInfinity;
        Field fieldInfo = null;
        foreach (KeyValuePair<float, Field> fieldInfoEntry in _fields[room])
        {
            if (fieldInfoEntry.Key < minRadius)
            {
                minRadius = fieldInfoEntry.Key;
                fieldInfo = fieldInfoEntry.Value;
            }
        }

        return useLarge || fieldInfo.narrow == null ? fieldInfo.large : fieldInfo.narrow;
    }

    public void CalculateAllLargeFields()
    {
        // Static obstacles must be collected first, because GenerateField reads
        // currentStaticObstacles.
        EnableAllDungeonStaticObstacles();

        var stageRes = ctx.processes.Get<DungeonStagesResolver>();
        var flowRes = ctx.processes.Get<DungeonFlowResolver>();

        List<ClassHeroRef> heroesRef = GetHeroesRef();
        IList<string> rooms = flowRes.roomSequence;
        Dictionary<string, List<ClassMonsterRef>> monstersByRooms = stageRes.GetAllMonstersRefByRooms();
        foreach (string room in rooms)
        {
            // Rooms with no monster entry pass null and get fields for hero radii only.
            CalculateAllLargeFieldsForRoom(room, monstersByRooms.ContainsKey(room) ? monstersByRooms[room] : null, heroesRef);
        }
    }

    private void SetDungeonCameraForRoom(string room)
    {
        var cam = ctx.processes.Get<DungeonCameraController>();
        var flowRes = ctx.processes.Get<DungeonFlowResolver>();
        Vector3 position;
        Quaternion rotation;
        // The narrow step below projects screen corners to the ground, so the camera is placed at
        // this room's view before it runs.
        flowRes.SampleViewCameraForSpecifiedRoom(room, out position, out rotation);

        cam.SetCameraLocation(position, rotation);
    }

    private void CalculateAllLargeFieldsForRoom(string room, List<ClassMonsterRef> monsters, List<ClassHeroRef> heroesRef)
    {
        var flowRes = ctx.processes.Get<DungeonFlowResolver>();
        Area border = flowRes.GetBorderObstaclesForSpecifiedRoom(ctx.entities.Get<DungeonRoom>(room));

        // A repeated call reuses the existing dictionary, and radii already present are not
        // regenerated.
        if (!_fields.ContainsKey(room))
		{
            _fields.Add(room, new Dictionary<float, Field>());
		}

        System.Collections.Generic.Dictionary<float,DungeonPathfindingResolver.Field> fieldsForRoom = _fields[room];

        heroesRef.ForEach(delegate(ClassHeroRef h)
        {
            // One large field per distinct agentSize. Heroes sized 0.5, 0.5 and 0.7 produce two
            // fields, which share one entry for 0.5.
            if (!fieldsForRoom.ContainsKey(h.agentSize))
            {
                Field fields = new Field();
                fields.large = GenerateField(border, h.agentSize, size_small);
                fieldsForRoom.Add(h.agentSize, fields);
            }
        });

        if (monsters != null)
        {
            monsters.ForEach(delegate(ClassMonsterRef m)
            {
                if (!fieldsForRoom.ContainsKey(m.agentSize))
                {
                    Field fields = new Field();
                    fields.large = GenerateField(border, m.agentSize, size_small);
                    fieldsForRoom.Add(m.agentSize, fields);
                }
            });
        }

        SetDungeonCameraForRoom(room);

        // Builds narrow fields for every radius stored for the room, including radii added by
        // earlier calls.
        CalculateAllNarrowFieldsForRoom(room);
    }

    public void CalculateAllFieldsForCurrentRoom_()
    {
        CalculateAllNarrowFieldsForRoom(ctx.processes.Get<DungeonFlowResolver>().currentRoomId);
    }

    public void CalculateAllNarrowFieldsForRoom(string room)
    {
        // Projects four screen points to the ground: inset by 1/30 of the width on each side, 1/30
        // of the height at the bottom and 1/5 at the top. On a 1920×1080 screen x is 64 or 1856
        // and y is 36 or 864. C is bottom-left, D top-left, A top-right and B bottom-right.
        Vector2 sC = CombatInputResolver.screen2ground(new Vector2(Screen.width / 30f, Screen.height / 30f));
        Vector2 sD = CombatInputResolver.screen2ground(new Vector2(Screen.width / 30f, Screen.height - (Screen.height / 5f)));
        Vector2 sA = CombatInputResolver.screen2ground(new Vector2(Screen.width - (Screen.width / 30f), Screen.height - (Screen.height / 5f)));
        Vector2 sB = CombatInputResolver.screen2ground(new Vector2(Screen.width - (Screen.width / 30f), Screen.height / 30f));
        Line2 DA, AB, BC, CD;
        Segment2 DA_ = new Segment2(sD, sA);
        DA = DA_.GetLine();
        Segment2 AB_ = new Segment2(sA, sB);
        AB = AB_.GetLine();
        Segment2 BC_ = new Segment2(sB, sC);
        BC = BC_.GetLine();
        Segment2 CD_ = new Segment2(sC, sD);
        CD = CD_.GetLine();
        // Each corner is projected onto the line of the edge facing it, for example B onto the top
        // edge DA. The Local vectors are the offsets from each corner to its projection. All of
        // them are handed to checkBorders.
        Vector2 cProjection = DA.ProjectPoint(sB);
        Vector2 dProjection = AB.ProjectPoint(sC);
        Vector2 aProjection = BC.ProjectPoint(sD);
        Vector2 bProjection = CD.ProjectPoint(sA);
        Vector2 cProjectionLocal = cProjection - sB;
        Vector2 dProjectionLocal = dProjection - sC;
        Vector2 aProjectionLocal = aProjection - sD;
        Vector2 bProjectionLocal = bProjection - sA;

        // Axis-aligned bounding box of the four projected points, used to select the grid range to
        // crop.
        float minX = Mathf.Min(Mathf.Min(Mathf.Min(sD.x, sA.x), sB.x), sC.x);
        float minY = Mathf.Min(Mathf.Min(Mathf.Min(sD.y, sA.y), sB.y), sC.y);
        float maxX = Mathf.Max(Mathf.Max(Mathf.Max(sD.x, sA.x), sB.x), sC.x);
        float maxY = Mathf.Max(Mathf.Max(Mathf.Max(sD.y, sA.y), sB.y), sC.y);

        if (_fields.ContainsKey(room))
        {
            Dictionary<float, Field> fields = _fields[room];
            foreach (KeyValuePair<float, Field> fieldEntry in fields)
            {
                PSField field = fieldEntry.Value.large;
                Vertex.Vector firstPointV = field.VertexByPosition(minX, minY);
                Vertex.Vector secondPointV = field.VertexByPosition(maxX, maxY);
                // Converts the bounding box to grid vertices, clamps them to [0, width-1] and [0,
                // height-1], and stores the cropped copy as this entry's narrow field in the same
                // statement.
                PSField resultField =
                    fieldEntry.Value.narrow = new PSField(field,
                                                               Math.Max(0, firstPointV.x),
                                                               Math.Min(field.width - 1, secondPointV.x),
                                                               Math.Max(0, firstPointV.y),
                                                               Math.Min(field.height - 1, secondPointV.y));
                _psContext.checkBorders(resultField, bProjection, cProjection, dProjection, aProjection, bProjectionLocal, cProjectionLocal, dProjectionLocal, aProjectionLocal);
                // Creates a gizmo circle centred on the narrow field's rectangle. Its radius is
                // half the larger side in world units (cells times size).
                ObstacleGizmo.Create(new ObstaclePS(new Vector2(resultField.left + (resultField.right - resultField.left) / 2f, resultField.bottom + (resultField.top - resultField.bottom) / 2f), Mathf.Max(resultField.width * resultField.size / 2f, resultField.height * resultField.size / 2f)));
            }
        }
    }

    public bool SpawnPointIsWall(Spawn spawn, float radius, bool checkNextRoom)
    {
        // Always checks the large field, for the next room when checkNextRoom is set. The spawn's
        // x and z serve as ground coordinates.
        PSField field = GetSmallFieldByRadius(radius, true, checkNextRoom);
        Vertex.Vector vertex = field.VertexByPosition(spawn.GetCfg().location.position.x,
            spawn.GetCfg().location.position.z);

        return field.IsWall(vertex);
    }

    private List<ClassHeroRef> GetHeroesRef()
    {
        List<ClassHeroRef> heroesRefs = new List<ClassHeroRef>();
        // Party heroes whose reference is not found are skipped, so their sizes get no field.
        ctx.app.coreCtx.heroesInParty.Get().ForEach(delegate(Hero h)
        {
            ClassHeroRef hr = Reference.Find<ClassHeroRef>(h.refId);
            if (hr != null)
                heroesRefs.Add(hr);
        });

        return heroesRefs;
    }

    public Vector2 FindNearestPositionForJump(Actor actor, out bool result, float attackDistance)
    {
        Actor.State actorState = actor.GetState();
        Actor.State targetState = actor.GetState().target.GetState();
        PSField field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        // Adds the approach obstacles for the actor and its target to the field, using the actor's
        // radius.
        PSContext.AddDynamic(field, _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, true),
                             actorState.obstacle.radius);
        Vector2 result_ = actorState.obstacle.position;
        // The first try searches a ring from target radius + a/4 to + a/2. With radius 1 and
        // attackDistance 4 that is 2 to 3. The fallback clears dynamic data and widens the ring to
        // 1 to 5.
        Vertex.Vector[] resultPath = PSContext.FindFreeAreaInCircleForPath(targetState.obstacle.position,
                                                                           targetState.obstacle.radius +
                                                                                    1 * attackDistance / 4,
                                                                           targetState.obstacle.radius +
                                                                                    1 * attackDistance / 2, field,
                                                                           out result);
        if (!result || resultPath.Length == 0)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            resultPath = PSContext.FindFreeAreaInCircleForPath(targetState.obstacle.position,
                                                               targetState.obstacle.radius,
                                                               targetState.obstacle.radius + attackDistance, field,
                                                               out result);
        }

        // Picks the candidate vertex nearest the actor by squared distance. With no candidates,
        // returns the actor's own position with result false.
        if (result && 0 < resultPath.Length)
        {
            float dist = float.PositiveInfinity;
            for (int i = 0; i < resultPath.Length; i++)
            {
                Vertex.Vector v = resultPath[i];
                Vector2 pos = field.PositionByVertex(v.x, v.y);
                float dist_ = (actorState.obstacle.position - pos).sqrMagnitude;
                if (dist_ < dist)
                {
                    dist = dist_;
                    result_ = pos;
                }
            }
        }
        else
        {
            result = false;
        }

        return result_;
    }

    public Vector2 FindNearestPositionForTeleport(Actor actor, out bool result, float attackDistance)
    {
        Actor.State actorState = actor.GetState();
        // Without a target there is nothing to approach, so it returns the zero vector with result
        // false.
        if (actor.GetState().target == null)
        {
            result = false;
            return Vector2.zero;
        }

        Actor.State targetState = actor.GetState().target.GetState();
        PSField field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        PSContext.AddDynamic(field, _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, true), actorState.obstacle.radius);
        // Up to three tries. The first two use the ring r + 2a/3 to r + a (r=1, a=3 gives 3 to 4),
        // with the approach-obstacle flag true and then false. The third clears dynamic data and
        // searches r to r + a (1 to 4).
        Vector2 result_ =
            PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                     targetState.obstacle.radius +
                                                     2 * attackDistance / 3, targetState.obstacle.radius +
                                                                             attackDistance, field,
                                                     out result);
        if (!result)
        {
            PSContext.AddDynamic(field, _actorsResolver.GetDynamicObstaclesForApproach(actor, actorState.target, false), actorState.obstacle.radius);
            result_ =
                PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                         targetState.obstacle.radius +
                                                         2 * attackDistance / 3, targetState.obstacle.radius +
                                                                                 attackDistance, field,
                                                         out result);
        }

        if (!result)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            result_ =
                PSContext.FindRandomFreePositionInCircle(targetState.obstacle.position,
                                                         targetState.obstacle.radius,
                                                         targetState.obstacle.radius + attackDistance, field,
                                                         out result);
        }

        return result_;
    }

    public Vector2 FindAnyPositionForAOECenter()
    {
        bool success = false;
        PSField field = GetSmallFieldForMinRadius(false, false);
        // Starts from the ground point under the screen centre and uses the smallest-radius field
        // of the current room.
        Vector2 from = UnityUtils.CutYAxis(CombatInputResolver.Screen2Ground3D(new Vector2(Screen.width/2, Screen.height/2)));
        Vector2 to = from;
		
        // Up to three random attempts. If all fail, the screen-centre ground point is returned.
        for(int i = 0; !success && i < 3; i ++)
        {
            to = PSContext.FindRandomFreePosition(from, field, out success, float.NegativeInfinity, 2f);
        }

        if (!success)
		{
            to = from;
        }

        return to;
    }

    public Vector2 FindAnyPositionForTeleport(Actor actor, out bool result)
    {
        result = false;
        Actor.State actorState = actor.GetState();
        Vector2 fromP = actorState.obstacle.position;
        PSField field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        PSContext.AddDynamic(field, _actorsResolver.GetDynamicObstaclesForMoving(actor), actorState.obstacle.radius);
        Vector2 toP = fromP;

        // Up to five random attempts from the actor's position, with 4 and PositiveInfinity as the
        // bounds.
        for (int i = 0; !result && i < 5; i++)
        {
            toP = PSContext.FindRandomFreePosition(fromP, field, out result, 4f, float.PositiveInfinity);
        }

        if (result)
        {
            // Dynamic data is cleared before the reachability check, so only static walls can
            // block the path.
            PSContext.RemoveDynamicAndHardInfo(field);
            if (!PSContext.GetBestPath(out tmpPath, field, actorState.obstacle.position, toP))
            {
                // If no path exists, a random vertex is chosen from a ring around the actor whose
                // radii come from combat config. If that search also fails, result is false and
                // toP keeps the unreachable candidate.
                Vertex.Vector[] resultPath =
                    PSContext.FindFreeAreaInCircleForPath(actorState.obstacle.position,
                                                          ctx.app.conf.combat.minRadiusForChangingPosition,
                                                          ctx.app.conf.combat.maxRadiusForChangingPosition, field, out result);
                if (result)
                {
                    toP = field.PositionByVertex(RandomUtils.GetElement(resultPath));
                }
            }
        }

        return toP;
    }

    public Vector2 FindAnyPositionForResurrect(Actor actor, out bool result)
    {
        Actor.State actorState = actor.GetState();
        PSField field = GetSmallFieldByRadius(actorState.obstacle.radius, false);
        PSContext.AddDynamic(field, _actorsResolver.GetDynamicObstaclesForMoving(actor, false),
                             actorState.obstacle.radius);
        Vector2 result_ = Vector2.zero;
        result = false;
        // Formation points are tried in order, and the first that is not a wall on the narrow
        // field (with dynamic obstacles added) wins. An empty formation returns the zero vector
        // with result false.
        Spawn[] formation = ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();
        if (0 < formation.Length)
        {
            Spawn point = null;
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < formation.Length; i++)
            {
                pos = formation[i].GetCfg().location.position;
                if (!field.IsWall(field.VertexByPosition(new Vector2(pos.x, pos.z))))
                {
                    point = formation[i];
                    break;
                }
            }

            if (point != null)
            {
                // pos still holds the matched point's position because the loop broke on it.
                result_ = new Vector2(pos.x, pos.z);
                result = true;
            }
            else
            {
                // When every formation point is a wall, falls back to a random teleport search
                // from the actor's position.
                result_ = FindAnyPositionForTeleport(actor, out result);
            }
        }

        return result_;
    }
}
