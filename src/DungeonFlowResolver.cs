using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Resolves the room visiting order once per run and answers positional queries (formations,
/// spawns, rally points, camera dummies) against it. BuildDungeonFlow must run before any other
/// member, since the sequence, corridor list and current room are all set there.
/// </summary>
public class DungeonFlowResolver : GameProcess {

    private const float formationRadius = 2.1f;

    public DungeonFlowResolver (DungeonContext ctx)
    {
        this.ctx = ctx;
        // Starts at -1 so the first MoveTowardNextRoom lands on index 0. Until then currentRoomId
        // and the neighbour lookups index with -1 and throw, while GetCurrentRoom already returns
        // room 0 after BuildDungeonFlow.
        this.currentRoomIndex = -1;
    }

    /// <summary>
    /// Current room index in sequence
    /// </summary>
    public int currentRoomIndex { get; private set;}

    private DungeonContext ctx;


    private List<string> _roomSequence;

    /// <summary>
    /// Id of rooms in visiting order
    /// </summary>
    /// <value>The room sequence.</value>
    public IList<string> roomSequence
    {
        // Callers get a read-only view over the live list, so they cannot reorder rooms, but they
        // still see a rebuild if BuildDungeonFlow runs again.
        get {return _roomSequence.AsReadOnly();}
    }

    /// <summary>
    /// Current room Id
    /// </summary>
    /// <value>The current room identifier.</value>
    public string currentRoomId
    {
        get {return _roomSequence[currentRoomIndex];}
    }



    /// <summary>
    /// Next room Id
    /// </summary>
    /// <value>The next room identifier.</value>
    public string nextRoomId
    {
        get {
            // This throws when the current room is the last one. GetRoomNextToCurrent returns null
            // in that case instead.
            return _roomSequence[currentRoomIndex + 1];
        }
    }


    private DungeonRoom currentRoom = null;
    private List<DungeonCorridor> allCorridors;

    // _prevRoom - room from which we entered.
    private string _prevRoomId;

    /// <summary>
    /// Builds the sequence of rooms as they appear in stage flow setup
    /// </summary>
    /// <param name="stages">List of stages.</param>
    public void BuildDungeonFlow (List<DungeonStage> stages)
    {
        _roomSequence = new List<string>();
        foreach (var stage in stages) {
            if (stage is IntroStage) {
                var cfg = (stage as IntroStage).GetCfg();
                _roomSequence.Add (cfg.entryRoomId);
                // The tag is kept in the same "@"-prefixed form that the formation lookups use, so
                // it can be passed straight to GetCurrentEntryFormationByTag. An empty prevRoomId
                // falls back to the "Default" formation. If there are several intro stages, the
                // last one wins.
                _prevRoomId = (cfg.prevRoomId.Length == 0)? "Default" : "@" + cfg.prevRoomId;
            }
            if (stage is TransitionStage) {
                _roomSequence.Add ((stage as TransitionStage).GetCfg().targetRoomId);
            }
        }
        // The corridors are snapshotted here, so corridors added to ctx.entities later are not
        // seen by GetCorridorForRoomsSpecified.
        allCorridors = new List<DungeonCorridor>(ctx.entities.GetAll<DungeonCorridor>());
        // This points at the first room without moving currentRoomIndex off -1. A stage list with
        // no intro or transition stage leaves the sequence empty, and this line then throws.
        currentRoom = ctx.entities.Get<DungeonRoom>(_roomSequence[0]);
        ctx.currentRoom = currentRoom;
    }

    public DungeonRoom GetCurrentRoom()
    {
        return currentRoom;
    }
    public void MoveTowardNextRoom()
    {
        // The index is increased before the bounds check. After the exception it stays one past
        // the end, so later calls see an invalid index.
        currentRoomIndex++;
        if (currentRoomIndex >= _roomSequence.Count) {
            throw new Exception("There is no room next to current");
        }
        currentRoom = ctx.entities.Get<DungeonRoom>(_roomSequence[currentRoomIndex]);
        ctx.currentRoom = currentRoom;

    }

    /// <summary>
    /// Gets room next to current in sequence
    /// </summary>
    public DungeonRoom GetRoomNextToCurrent()
    {
        if (IsCurrentRoomLastInSequence())
            return null;
        return ctx.entities.Get<DungeonRoom>(_roomSequence[currentRoomIndex+1]);
    }

    /// <summary>
    /// Gets room prev to current in sequence.
    /// </summary>
    /// <returns>The room previous to current in sequence.</returns>
    public DungeonRoom GetRoomPrevToCurrent()
    {
        if (IsCurrentRoomFirstInSequence())
            return null;
        return ctx.entities.Get<DungeonRoom>(_roomSequence[currentRoomIndex-1]);
    }

    /// <summary>
    /// Gets the room next to specified room in sequence
    /// </summary>
    /// <returns>The room next to specified.</returns>
    /// <param name="room">Specified room.</param>
    public DungeonRoom GetRoomNextToSpecified(DungeonRoom room)
    {
        // If the room is not in the sequence, IndexOf gives -1 and this returns room 0 rather than
        // null. If a room id appears twice, the first occurrence is used.
        var idx = _roomSequence.IndexOf(room.id);
        if (idx == _roomSequence.Count-1)
            return null;
        return ctx.entities.Get<DungeonRoom>(_roomSequence[idx+1]);
    }

    private DungeonRoom GetRoomPrevToSpecified(DungeonRoom room)
    {
        // If the room is not in the sequence, idx is -1, so the idx-1 lookup below is out of
        // range.
        var idx = _roomSequence.IndexOf(room.id);
        if (idx == 0)
            return null;
        return ctx.entities.Get<DungeonRoom>(_roomSequence[idx-1]);
    }

    public DungeonCorridor GetCorridorForRoomsSpecified(DungeonRoom roomFrom, DungeonRoom roomTo)
    {
        // The first corridor listing both ids wins. Direction is ignored, so A→B and B→A resolve
        // to the same corridor. Passing a null room throws.
        foreach (var corridor in allCorridors) {
            var rooms = corridor.GetCfg().roomsConnected;
            if (rooms.Contains<string> (roomFrom.id) && rooms.Contains<string> (roomTo.id))
                return corridor;
        }
        return null;
    }


    /// <summary>
    /// Gets default formation at enter in current room
    /// </summary>
    /// <returns>The current enter formation.</returns>
    public Spawn[] GetCurrentEnterFormationDefault()
    {
        return GetCurrentEnterFormationByTag("Default");
    }

    /// <summary>
    /// Gets formation to display when entering room via corridor from specified room.
    /// </summary>
    /// <returns>The current enter formation for room.</returns>
    /// <param name="roomEnterId">Room enter identifier.</param>
    public Spawn[] GetCurrentEnterFormationForSpecifiedRoom(string roomEnterId)
    {
        return GetCurrentEnterFormationByTag("@" + roomEnterId);
    }

    /// <summary>
    /// Gets the current enter formation by spawn tag.
    /// </summary>
    /// <returns>The current enter formation by tag.</returns>
    /// <param name="tag">spawn tag.</param>
    public Spawn[] GetCurrentEnterFormationByTag (string tag)
    {
        // The tag names which neighbour the heroes arrived from: "@" plus a room id, or "Default".
        // Matches are filtered to the current room.
        return  ctx.entities.FindEntitiesByTags<Spawn>(currentRoom.id, "FormationEnter",tag).ToArray();
    }

    /// <summary>
    /// Gets formation to display when transit to next room begins
    /// </summary>
    /// <returns>The enter formation for room from current room.</returns>
    public Spawn[] GetCurrentEntryFormationFromSpecifiedRoom(string id)
    {
            return GetCurrentEntryFormationByTag("@" + id);
    }

    /// <summary>
    /// Gets default formation to display when transit to next room begins
    /// </summary>
    /// <returns>The current entry formation default.</returns>
    public Spawn[] GetCurrentEntryFormationDefault()
    {
        return GetCurrentEntryFormationByTag("Default");
    }

    public Spawn[] GetCurrentEntryFormationByTag (string tag)
    {
        return  ctx.entities.FindEntitiesByTags<Spawn>(currentRoom.id, "FormationIn", tag).ToArray();
    }

    /// <summary>
    /// Gets enter formation for specified room and next to current room
    /// </summary>
    /// <returns>The specified room to current.</returns>
    /// <param name="roomId">Room identifier.</param>
    public Spawn[] GetEntryFormationForSpecifiedRoomToCurrent (string roomId)
    {
        // The formation is looked up inside the target room, tagged with the room the heroes come
        // from, which is the current one.
        return ctx.entities.FindEntitiesByTags<Spawn>(roomId, "FormationIn","@"+currentRoom.id).ToArray();
    }

    /// <summary>
    /// Gets enter formation for room next to current in sequence
    /// </summary>
    /// <returns>The enter formation for room to room to current.</returns>
    public Spawn[] GetEntryFormationForRoomNextToCurrent()
    {
        var nextRoom = GetRoomNextToCurrent();
        // On the last room nextRoom is null and this throws a NullReferenceException.
        return GetEntryFormationForSpecifiedRoomToCurrent (nextRoom.id);
    }

    /// <summary>
    /// Gets the enter formation for room to current room from prev room.
    /// </summary>
    /// <returns>The enter formation for room to room to current.</returns>
    public Spawn[] GetEntryFormationFromPrevRoom()
    {
        var prevRoom = GetRoomPrevToCurrent();
        // On the first room prevRoom is null and this throws.
        // GetResurrectionFormationForCurrentRoom avoids that by using the intro's _prevRoomId
        // there.
        return GetCurrentEntryFormationByTag("@" + prevRoom.id);
    }

    public Spawn[] GetDefaultEntryFormationForSpecifiedRoom(DungeonRoom room)
    {
        return ctx.entities.FindEntitiesByTags<Spawn>(room.id, "FormationIn", "Default").ToArray();
    }

    public Area[] GetRallyPointsInAreaForCurrentRoom()
    {
        return GetRallyPointsInAreaForSpecifiedRoom(currentRoom);
    }

    public Area[] GetRallyPointsInAreaForSpecifiedRoom(DungeonRoom room)
    {
        return ctx.entities.FindEntitiesByTags<Area> (room.id, "RallyPointsInArea").ToArray();
    }

    /// <summary>
    /// Returns hero resurrection path
    /// </summary>
    /// <returns>The resurrection formation for current room.</returns>
    public Spawn[] GetResurrectionFormationForCurrentRoom()
    {
        // Room 0 has no previous room in the sequence, so the tag recorded from the intro config
        // is used. That tag is either "Default" or "@" plus an id.
        if (currentRoomIndex == 0) {
            return GetCurrentEntryFormationByTag (_prevRoomId);
        } else {
            return GetEntryFormationFromPrevRoom();
        }
    }

    /// <summary>
    /// Gets exit formation to specified room
    /// </summary>
    /// <returns>The exit formation to specified room.</returns>
    /// <param name="roomId">Room identifier.</param>
    public Spawn[] GetExitFormationToSpecifiedRoom (string roomId)
    {
        // Multi-part exits are tagged "Part#N". Only the first part is returned here. Exits
        // without parts have no "Part#1" tag, so the second query picks them up.
        var formation = ctx.entities.FindEntitiesByTags<Spawn>(currentRoom.id, "FormationOut", "@" + roomId, "Part#1").ToArray();
        if (formation.Length == 0) {
            formation = ctx.entities.FindEntitiesByTags<Spawn>(currentRoom.id, "FormationOut", "@" + roomId).ToArray();
        }
        return formation;
    }

    /// <summary>
    /// Gets exit formation to next room
    /// </summary>
    /// <returns>The exit formation to next room.</returns>
    public Spawn[] GetExitFormationToNextRoom()
    {
        var nextRoom = GetRoomNextToCurrent();
        return GetExitFormationToSpecifiedRoom (nextRoom.id);
    }



    /// <summary>
    /// Gets hero path to next room: concatenation of Exit formation + Enter formation
    /// </summary>
    /// <returns>The hero path to next room.</returns>
    /// <param name="heroSlot">Hero slot. 1 to 4</param>
    [Obsolete]
    public Spawn[] GetHeroPathToNextRoom(string heroSlot)
    {
        var nextRoom = GetRoomNextToCurrent();
        
        // Get locations of hero from exit formation
        List<Spawn> heroSpawnsExitFormation = ctx.entities.FindEntitiesByTags<Spawn>(currentRoom.id, "FormationOut", "@"+  nextRoom.id, heroSlot).ToList();
        // If >1 then sort formation parts
        if (heroSpawnsExitFormation.Count > 1)
        {
            // The parts are ordered by their first "Part#" tag, compared ordinal. Because this is
            // a string comparison, "Part#10" sorts before "Part#2". First() throws if any spawn
            // lacks a "Part#" tag.
            heroSpawnsExitFormation.Sort(
                delegate (Spawn i1, Spawn i2)
                {
                    return String.CompareOrdinal(
                        i1.tags.Where(i => i.Contains("Part#")).First(),
                        i2.tags.Where(i => i.Contains("Part#")).First());
                });
        }

        // Get locations of hero from enter formation
        Spawn[] entryFormationSpawns = GetEntryFormationForRoomNextToCurrent();
        // First() throws if the next room has no entry spawn tagged with this hero slot.
        Spawn heroSpawnsEntryFormation = entryFormationSpawns.Where(i => i.tags.Contains(heroSlot)).First();

        // Concatenate paths
        heroSpawnsExitFormation.Add(heroSpawnsEntryFormation);
        return heroSpawnsExitFormation.ToArray();
    }

    private Spawn[] GetHeroDirectPathToSpecifiedRoom(string heroSlot,string roomId)
    {

        // Each hero gets a two-point path: its exit spawn in the current room, then its entry
        // spawn in the target room. A missing entry spawn makes First() throw.
        return new List<Spawn>{ 
            ctx.entities.FindEntityByTags<Spawn>(currentRoom.id, "FormationOut", "@"+ roomId, heroSlot),
            GetEntryFormationForSpecifiedRoomToCurrent(roomId).Where(i => i.tags.Contains(heroSlot)).First()
        }.ToArray();
    }

    public Spawn[][] GetHeroesDirectPathToSpecifiedRoom(string roomId)
    {
        // The slots are fixed at Hero1..Hero4, in that order. The index in the result is the slot
        // number minus one.
        Spawn[][] paths = new Spawn[4][];
        paths[0] = GetHeroDirectPathToSpecifiedRoom("Hero1",roomId);
        paths[1] = GetHeroDirectPathToSpecifiedRoom("Hero2",roomId);
        paths[2] = GetHeroDirectPathToSpecifiedRoom("Hero3",roomId);
        paths[3] = GetHeroDirectPathToSpecifiedRoom("Hero4",roomId);
        return paths;
    }

    public Spawn[][] GetHeroesDirectPathToNextRoom()
    {
        var nextRoom = GetRoomNextToCurrent();
        return GetHeroesDirectPathToSpecifiedRoom(nextRoom.id);
    }



    public string RevalidateActualPreSpawnTag(DungeonRoom room, string desiredTag)
    {
        // "Random" maps to an empty tag, presumably so the spawn query is not narrowed by a
        // variant tag. Null, empty or a tag with no matching spawns in the room falls back to
        // "Default".
        if (desiredTag == "Random") {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(desiredTag) || !isPreSpawnWithSpecifiedTagExists(room, desiredTag)) {
            return "Default";
        }
        return desiredTag;
    }


    public string RevalidateActualWaveSpawnTag(DungeonRoom room, string desiredTag)
    {
        if (desiredTag == "Random") {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(desiredTag) || !isWaveSpawnWithSpecifiedTagExists(room, desiredTag)) {
            return "Default";
        }
        return desiredTag;
    }

    public string RevalidateActualInstantSpawnTag(DungeonRoom room, string desiredTag)
    {
        if (desiredTag == "Random") {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(desiredTag) || !isInstantSpawnWithSpecifiedTagExists(room, desiredTag)) {
            return "Default";
        }
        return desiredTag;
    }



    private bool isPreSpawnWithSpecifiedTagExists(DungeonRoom room, string desiredTag)
    {
        return GetEnemyPreSpawnsForSpecifiedRoom(room, desiredTag).Length > 0;
    }

    private bool isWaveSpawnWithSpecifiedTagExists(DungeonRoom room, string desiredTag)
    {
        return GetEnemyWaveSpawnsForSpecifiedRoom(room, desiredTag).Length > 0;
    }

    private bool isInstantSpawnWithSpecifiedTagExists(DungeonRoom room, string desiredTag)
    {
        return GetEnemyInstantSpawnsForSpecifiedRoom(room, desiredTag).Length > 0;
    }

	public Spawn[] GetEnemyPreSpawnsForSpecifiedRoom(DungeonRoom room, string spawnTag)
	{
		return ctx.entities.FindEntitiesByTags<Spawn>(room.id, "PreSpawn", spawnTag).ToArray();
	}

	public Spawn[] GetEnemyWaveSpawnsForSpecifiedRoom(DungeonRoom room, string spawnTag)
	{
		return ctx.entities.FindEntitiesByTags<Spawn>(room.id, "WaveSpawn", spawnTag).ToArray();
	}

	/// <summary>
	/// Returns rally point where enemy would appear for specified wave spawn, null if such point doesn't exist.
	/// </summary>
	public Area GetRallyPointForSpecifiedWaveSpawn(Spawn spawn)
	{
		// All of the spawn's tags, including its room id, must match an Area.
		return ctx.entities.FindEntityByTags<Area>(spawn.tags);
	}
	
	public Spawn[] GetEnemyInstantSpawnsForSpecifiedRoom(DungeonRoom room, string spawnTag)
	{
		return ctx.entities.FindEntitiesByTags<Spawn>(room.id, "InstantSpawn", spawnTag).ToArray();
	}

	public Spawn GetEnemyBossSpawnForSpecifiedRoom(DungeonRoom room)
	{
		return ctx.entities.FindEntityByTags<Spawn>(room.id, "BossSpawn");
	}

    /// <summary>
    /// Gets the border obstacles for current room.
    /// </summary>
    /// <returns>The border obstacles for current room.</returns>
    public Area GetBorderObstaclesForCurrentRoom()
    {
        return GetBorderObstaclesForSpecifiedRoom(currentRoom);
    }

    /// <summary>
    /// Gets the border obstacles for specified room.
    /// </summary>
    /// <returns>The border obstacles for specified room.</returns>
    /// <param name="room">Room.</param>
    public Area GetBorderObstaclesForSpecifiedRoom(DungeonRoom room)
    {
        return ctx.entities.FindEntityByTags<Area> (room.id, "Obstacles", "Border");
    }

    /// <summary>
    /// Gets the treasure spawns for specified corridor.
    /// </summary>
    /// <returns>The treasure spawns for specified corridor.</returns>
    /// <param name="corridor">Corridor.</param>
    public Spawn[] GetTreasureSpawnsForSpecifiedCorridor(DungeonCorridor corridor)
    {
        return ctx.entities.FindEntitiesByTags<Spawn> (corridor.id,"TreasureSpawns").ToArray();
    }

    public Spawn[] GetTreasureSpawns()
    {
        // Not filtered by room or corridor, so this returns treasure spawns from the whole
        // dungeon.
        return ctx.entities.FindEntitiesByTags<Spawn> ("TreasureSpawns").ToArray();
    }

    /// <summary>
    /// Determines whether current room is last in sequence.
    /// </summary>
    /// <returns><c>true</c> if current room is last in sequence; otherwise, <c>false</c>.</returns>
    public bool IsCurrentRoomLastInSequence()
    {
        // Also true when the sequence is empty and the index is still -1 (-1 == 0-1).
        return currentRoomIndex == _roomSequence.Count()-1;
    }

    /// <summary>
    /// Determines whether current room is first in sequence.
    /// </summary>
    /// <returns><c>true</c> if current room is first in sequence; otherwise, <c>false</c>.</returns>
    public bool IsCurrentRoomFirstInSequence()
    {
        return currentRoomIndex == 0;
    }

    public RoomViewController GetRoomController(DungeonRoom dungeonRoom)
    {
        return GetRoomController(dungeonRoom.id);
    }
    public RoomViewController GetRoomController(string roomId)
    {
        // Scene objects are expected to be named "[roomId]". The lookup result is not
        // null-checked, so a missing object throws here.
        return UnityUtils.FindObjectInSceneLong (string.Format ("[{0}]", roomId)).GetComponentInChildren<RoomViewController> ();
    }

    public TransitionViewController GetTransitionController(DungeonCorridor corridor)
    {
        return UnityUtils.FindObjectInSceneLong (string.Format ("[{0}]", corridor.id)).GetComponentInChildren<TransitionViewController> ();
    }

    

    public IntroViewController GetIntroViewController(DungeonRoom room)
    {
        return GetIntroViewController(room.id);
    }
    public IntroViewController GetIntroViewController(string roomId)
    {
        return UnityUtils.FindObjectInSceneLong (string.Format ("[{0}]",  roomId)).GetComponentInChildren<IntroViewController>();
    }


    /// <summary>
    /// Get current position and rotation of camera at specified time
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    /// <param name="position">Position.</param>
    /// <param name="rotation">Rotation.</param>
    public void SampleViewCameraForSpecifiedRoom(string roomId, out Vector3 position, out Quaternion rotation)
    {
        RoomViewController roomViewController = GetRoomController(roomId);
        // The first room camera is sampled at its midpoint, 0.5 of normalized time. The -90° yaw
        // matches the correction used for corridor and intro cameras.
        roomViewController.SampleDummyAt(roomCameras[0], 0.5f, out position, out rotation);
        rotation = rotation * Quaternion.Euler(new Vector3(0, -90, 0));
    }

    public void SampleViewCameraForSpecifiedRoom(DungeonRoom dungeonRoom, out Vector3 position, out Quaternion rotation)
    {
        SampleViewCameraForSpecifiedRoom(dungeonRoom.id, out position, out rotation);
    }

    public DungeonAction_AnimateRoomCamera GetRoomCameraAnimationAction(DungeonRoom room, DungeonAction_AnimateRoomCamera.Direction direction)
    {
        DungeonRoom roomCheckIfMatched = null;
        DungeonCorridor corridor;
        IAnimatedDummies viewCorridor = null;

        IAnimatedDummies viewRoom = GetRoomController(room);
        IAnimatedDummies viewRoomCheckIfMatched = null;

        float animationTime = 0f;
        float animationTimeCheckIfmatched = 0f;
        float animationTimeJoiningRoom = 0f;


        bool checkIfMatched = false;

        if (direction == DungeonAction_AnimateRoomCamera.Direction.FromIntroCorridor) {
            viewCorridor = GetIntroViewController (room);
            // For an arrival, the corridor camera is sampled at its end (t=1) and compared with
            // room cameras at their start (t=0). Departures below reverse both times. The matched
            // room camera is the one that continues the shot without a jump.
            animationTime = 1;
            animationTimeCheckIfmatched = 0;
            checkIfMatched = true;
        } else if (direction == DungeonAction_AnimateRoomCamera.Direction.FromTransitionCorridor) {
            // The corridor between this room and the one before it. On the first room the previous
            // room is null, and that null is passed on.
            corridor = GetCorridorForRoomsSpecified (room, GetRoomPrevToSpecified (room));
            viewCorridor = GetTransitionController (corridor);
            animationTime = 1;
            animationTimeCheckIfmatched = 0;
            checkIfMatched = true;
        } else if (direction == DungeonAction_AnimateRoomCamera.Direction.ToTransitionCorridor) {
            corridor = GetCorridorForRoomsSpecified (room, GetRoomNextToSpecified (room));
            viewCorridor = GetTransitionController (corridor);
            animationTime = 0;
            animationTimeCheckIfmatched = 1;
            checkIfMatched = true;
        } else if (direction == DungeonAction_AnimateRoomCamera.Direction.ToJoiningRoom) {
            roomCheckIfMatched = GetRoomNextToSpecified (room);
            viewRoomCheckIfMatched = GetRoomController (roomCheckIfMatched);
            animationTimeJoiningRoom = 0;
            animationTimeCheckIfmatched = 1;
        } else if (direction == DungeonAction_AnimateRoomCamera.Direction.FromJoiningRoom) {
            roomCheckIfMatched = GetRoomPrevToSpecified (room);
            viewRoomCheckIfMatched = GetRoomController (roomCheckIfMatched);
            animationTimeJoiningRoom = 1;
            animationTimeCheckIfmatched = 0;
        }

        // Check if we should use corridor dummies as source for match testing
        // room dummies = camera dummy for room
        // corridor dummies = camera dummy for corridor or intro
        if (checkIfMatched) {
            Vector3 positionCorridor;
            Quaternion rotationCorridor;
            // Corridor and intro views expose a single dummy named "Camera". Rooms use
            // Camera1..Camera4.
            viewCorridor.SampleDummyAt ("Camera", animationTime, out positionCorridor, out rotationCorridor);
            string dummyMatched = null;
            foreach (var dummy in roomCameras) {
                // Room cameras that do not exist keep the default Vector3.one, so a corridor
                // camera lying within 1 unit of (1,1,1) would falsely match a missing dummy.
                Vector3 positionOfRoomCandidate = Vector3.one;
                Quaternion rotationOfRoomCandidate = Quaternion.identity;
                if (viewRoom.DummyExists(dummy)) {
                    viewRoom.SampleDummyAt (dummy, animationTimeCheckIfmatched, out positionOfRoomCandidate, out rotationOfRoomCandidate);
                }
                // A match means the positions are closer than 1 world unit. Rotation is not
                // compared.
                if (Vector3.Distance (positionCorridor, positionOfRoomCandidate) < 1f) {
                    dummyMatched = dummy;
                    break;
                }
            }

            if (dummyMatched == null) {
                throw new Exception (string.Format ("Cannot find matching camera dummy in room {0} for corridor", room.id));
            } else {
                return new DungeonAction_AnimateRoomCamera (dummyMatched, ctx, room, direction, 1f);
            }
        } else {
            // case intro tutorial : we use first camera.
            // case joining room : we just find camera which match to joining room camera

            if (direction == DungeonAction_AnimateRoomCamera.Direction.IntroTutorial) {
                // IntroTutorial leaves checkIfMatched false and viewRoomCheckIfMatched null, so it
                // has to return before the pairwise search below.
                return new DungeonAction_AnimateRoomCamera (roomCameras [0], ctx, room, direction, 1f);
            }
            // PLan: simple naive full search
            string cameraMatched = null;

            // for each camera in room
            foreach (var roomCamera in roomCameras) {
                // for each other room camera
                foreach (var checkCamera in roomCameras) {
                    // if roomCamera exists
                    if (viewRoom.DummyExists (roomCamera) && viewRoomCheckIfMatched.DummyExists (checkCamera)) {
                        Vector3 posRoom;
                        Quaternion rotationRoom;
                        viewRoom.SampleDummyAt (roomCamera, animationTimeCheckIfmatched, out posRoom, out rotationRoom);

                        Vector3 posCheck;
                        Quaternion rotationCheck;
                        viewRoomCheckIfMatched.SampleDummyAt (checkCamera, animationTimeJoiningRoom, out posCheck, out rotationCheck);


                        float thisDistance = Vector3.Distance (posCheck, posRoom);
                        if (thisDistance < 1.0f) {
                            cameraMatched = roomCamera;
                            // This break only leaves the inner loop. The outer loop keeps going,
                            // so a later roomCamera that also matches replaces the earlier one,
                            // and the last match wins.
                            break;
                        }
                    }
                }

            }
            if (cameraMatched == null) {
                // If the direction is none of the listed values, roomCheckIfMatched is still null
                // and this message line itself throws.
                throw new Exception (string.Format ("Cannot find matching camera dummy betweem room {0} & room {1}", room.id, roomCheckIfMatched.id));
            } else {
                return new DungeonAction_AnimateRoomCamera (cameraMatched, ctx, room, direction, 1f);
            }
        }

    }

    /// <summary>
    /// These names are tried in order. The first existing dummy within range wins, and index 0 is
    /// the default camera for view sampling and the tutorial intro.
    /// </summary>
    private string[] roomCameras =  {"Camera1", "Camera2", "Camera3", "Camera4"};


    /// <summary>
    /// Sample position & rotation of specified camera dummy at specifed time.
    /// </summary>
    /// <param name="corridor">Corridor.</param>
    /// <param name="position">Position.</param>
    /// <param name="rotation">Rotation.</param>
    /// <param name="normalizedTime">Time.</param>
    public void SampleCameraForTransition(DungeonCorridor corridor, out Vector3 position, out Quaternion rotation, float normalizedTime)
    {
        TransitionViewController viewController = GetTransitionController(corridor);
        viewController.SampleDummyAt("Camera", normalizedTime, out position, out rotation);
        rotation = rotation * Quaternion.Euler(new Vector3(0, -90, 0));
    }
    /// <summary>
    /// Sample position & rotation of specified camera dummy at specifed time.
    /// </summary>
    /// <param name="room">Room.</param>
    /// <param name="position">Position.</param>
    /// <param name="rotation">Rotation.</param>
    /// <param name="normalizedTime">Time.</param>
    public void SampleCameraForIntroAnimation(DungeonRoom room, out Vector3 position, out Quaternion rotation, float normalizedTime)
    {
        IntroViewController viewController = GetIntroViewController(room);

        viewController.SampleDummyAt("Camera", normalizedTime, out position, out rotation);
        // The same -90° yaw correction as for the room and transition cameras, so all sampled
        // camera rotations share one convention.
        rotation = rotation * Quaternion.Euler (new Vector3 (0, -90, 0));
    }


    /// <summary>
    /// Formation sampling accuracy.
    /// Each formation should be sampled to have constant amout of nodes.
    /// Current value controls whether how accurate would be sample be.
    /// This optimization became necessary due to unexpexted slow nature of 
    /// quering animation system each node of each formation and applying them 
    /// into DungeonFlow.
    /// </summary>
    int FormationSamplingAccuracy = 40;

    /// <summary>
    /// Four hero offsets on a circle of radius 2.1 in the local XZ plane: left, front, back and
    /// right. The index order gives the Hero1..Hero4 tags.
    /// </summary>
    private Vector3[] formationTemplate = {
        new Vector3(-formationRadius, 0,  0.0f),
        new Vector3(0.0f ,0, formationRadius),
        new Vector3(0.0f, 0, -formationRadius),
        new Vector3(formationRadius, 0 , 0.0f )
    };

    /// <summary>
    /// Sample hero formation of specified corridor at specifed time.
    /// </summary>
    /// <param name="corridor">Corridor.</param>
    /// <param name="normalizedTime">Time.</param>
    public Spawn[] SampleTransitionFormation(DungeonCorridor corridor, float normalizedTime)
    {
        TransitionViewController viewController = GetTransitionController(corridor);
        return SampleFormationDummy(viewController, normalizedTime);
    }

    /// <summary>
    /// Sample entire dungeon corridor formation animation.
    /// </summary>
    /// <returns>The transition formation run.</returns>
    /// <param name="corridor">Corridor.</param>
    public Spawn[][] SampleTransitionFormationRun(DungeonCorridor corridor)
    {
        TransitionViewController viewController = GetTransitionController(corridor);
        return SampleFormationDummies (viewController);
    }

    public Spawn[] SampleIntroFormation(DungeonRoom room, float normalizedTime)
    {
        IntroViewController viewController = GetIntroViewController(room);
        return SampleFormationDummy (viewController, normalizedTime);
    }

    public Spawn[][] SampleIntroFormationRun(DungeonRoom room)
    {
        IntroViewController viewController = GetIntroViewController(room);
        return SampleFormationDummies (viewController);
    }

    private Spawn[][] SampleFormationDummies(IAnimatedDummies view)
    {
        // Sample formatin with specific accuracy
        Spawn[][] formationSamples = new Spawn[FormationSamplingAccuracy][];
        for (int i = 0; i < FormationSamplingAccuracy ; i++) {
            // Samples run from (i+1)/N, so t=0 is never taken and the last sample is exactly t=1.
            // With N=40 the times are 0.025, 0.05, … 1.0.
            formationSamples[i] = SampleFormationDummy (view, (i+1) / (float)FormationSamplingAccuracy);
        }

        // Reinterpret in format [Hero1 [t1..tN], Hero2 [t1..tN], ..., Hero4 [t1..tN]]
        Spawn[][] runOfFormation = new Spawn[4][];
        // The result is transposed from [time][hero] to [hero][time]. This relies on
        // SampleFormationDummy always returning exactly four spawns, one per template entry.
        for (int j = 0; j < 4; j++) {
            runOfFormation [j] = new Spawn[FormationSamplingAccuracy];
            for (int i = 0; i < FormationSamplingAccuracy; i++) {
                runOfFormation [j][i] = formationSamples [i][j];
            }
        }
        return runOfFormation;
    }

    private Spawn[] SampleFormationDummy(IAnimatedDummies view, float normalizedTime)
    {
        Vector3 position;
        Quaternion rotation;
        view.SampleDummyAt("formation",normalizedTime, out position, out rotation);
        // Big magic here.
        // Quaternion used as translation vector (only position actually considered) so
        // it is wrapped into quaternion to not lose rotation when animation is being done.
        // Quaternion used as rotation for observer and table
        rotation = rotation * Quaternion.Euler(new Vector3 (-90, 0, 0));
        // Formation = animated position + radial orient relative to current position
        Spawn[] res = new Spawn[formationTemplate.Length];
        for (var idx = 0; idx < formationTemplate.Length; idx++) {
            res [idx] = new Spawn ();
            res[idx].Configure (new Spawn.Configuration(){
                id = "spawn",
                tags = new string[]{"Hero" + (idx+1)},
                location = new Location(position + rotation*formationTemplate [idx], 1f, Quaternion.identity)
            }); 

        }

        return res;
    }

    /// <summary>
    /// Gets the treasure chest loot place for specified room.
    /// </summary>
    /// <returns>The loot for specified room.</returns>
    /// <param name="room">Room.</param>
    public Area GetLootForSpecifiedRoom(DungeonRoom room)
    {
        return ctx.entities.FindEntityByTags<Area> (room.id, "Loot");
    }
}
