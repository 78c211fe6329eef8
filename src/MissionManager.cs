/*
 * Holds every mission from reference data and derives which missions are available, how many stars
 * exist and have been earned, and when cooldown timers reopen missions. Init builds lookups by
 * mission id and by battle id and counts the total stars. ApplySavedData restores mission state
 * and re-attaches timer callbacks. Battle results, completions and timer expiries lead to
 * UpdateActiveMissions, which rebuilds the active list from the requires and dependsOn rules and
 * recounts collected stars. One lazily created arrow marks the target of the marked city mission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.RuntimeDataProtection;
using Zenmetor.Localization;

public class MissionManager {
    public class SaveData {
        public List<Mission.SaveData> Missions = new List<Mission.SaveData>();
    }

    private const string _missionMarkerPrefabName = "Entities/Map/Items/Map_arrow";
    /// <summary>
    /// The getter instantiates the prefab on first use. The setter destroys any existing marker
    /// before storing the new value, so assigning null removes it.
    /// </summary>
    private Transform _missionMarkerObject {
        get {
            if (_missionMarker == null) {
                _missionMarker = ((GameObject)GameObject.Instantiate(Resources.Load(_missionMarkerPrefabName))).transform;
            }
            return _missionMarker;
        }
        set {
            if (_missionMarker != null) {
                MonoBehaviour.Destroy(_missionMarker.gameObject);
                _missionMarker = null;
            }
            _missionMarker = value;
        }
    }

    public readonly int[] CooldownTimes = new int[] {60, 300, 3600, 60 * 60 * 24};

    private Transform _missionMarker;
    private MapContext _mapCtx;
    public MapContext mapCtx
    {
        get { return _mapCtx; }
    }
    private List<Mission> _missionList = new List<Mission>();
    private Dictionary<string, Mission> _missionDict = new Dictionary<string, Mission>();
    /// <summary>
    /// When several missions list the same battle id, the one loaded last wins.
    /// </summary>
    private Dictionary<string, Mission> _battleIdToMissionDict = new Dictionary<string, Mission>();
    private List<Mission> _activeMissions = new List<Mission>();
    public IList<Mission> allMissions
    {
        // Builds a new read-only list on every access.
        get { return _missionDict.Values.ToList<Mission>().AsReadOnly(); }
    }
    /// <summary>
    /// Assigned and read through implicit int conversions.
    /// </summary>
    private Encrypted<int> _starsCollected = 0;
    public int starsCollected
    {
        get { return _starsCollected; }
    }

    private int _totalStarsPresent;
    public int totalStarsPresent {
        get { return _totalStarsPresent; }
    }

    public void Init(MapContext mapCtx) {
        _starsCollected = 0;
        _totalStarsPresent = 0;
        _mapCtx = mapCtx;
        List<MissionRef> missionRefList = Reference.GetList<MissionRef>();
        foreach (MissionRef missionRef in missionRefList) {
            Mission mission = new Mission(missionRef, this);
            _missionDict[missionRef.id] = mission;
            _missionList.Add(mission);
            foreach(string battleId in missionRef.battleIds) {
                _battleIdToMissionDict[battleId] = mission;
            }
            // Missions with at least one battle that are neither city nor mine missions add their
            // battle count, capped at 4. Example: 2 and 6 battles add 2 + 4 = 6.
            if (missionRef.battleIds.Count >= 1 && !mission.isCityMission && !mission.isMineMission) {
                _totalStarsPresent += Mathf.Min(missionRef.battleIds.Count, 4);
            }
        }
        UpdateActiveMissions();
    }

    /// <summary>
    /// Ids missing from the reference data are skipped. Stars are recounted by UpdateActiveMissions
    /// rather than read from the save.
    /// </summary>
    public bool ApplySavedData(SaveData data) {
        _starsCollected = 0;
        foreach (Mission.SaveData missionSaveData in data.Missions) {
            Mission mission = null;
            if (_missionDict.TryGetValue(missionSaveData.Id, out mission)) {
                mission.Deserialize(missionSaveData);
                _mapCtx.app.globalTimers.AddTimerCallback(mission.timerId, HandleMissionTimer);
            }
        }
        UpdateActiveMissions();
        return true;
    }

    public void GetSavingData(out SaveData data) {
        data = new SaveData();
        foreach (Mission mission in _missionList) {
            data.Missions.Add(mission.Serialize());
        }
    }

    public Mission GetCityMission(MapCity city) {
        return _activeMissions.Find(x => x.targetEntityId == city.id);
    }

    /// <summary>
    /// Clears and refills the caller's list with the active missions sourced from the city, then
    /// returns the count.
    /// </summary>
    public int GetActiveMissionsForCityId(string cityId, List<Mission> missionList) {
        missionList.Clear();
        missionList.AddRange(_activeMissions.FindAll(x => x.reference.sourceEntityId == cityId));
        return missionList.Count;
    }

    public int GetActiveMissionsForCity(MapCity city, List<Mission> missionList) {
        return GetActiveMissionsForCityId(city.id, missionList);
    }

    /// <summary>
    /// Prefers an active story mission from the city. Otherwise it takes the first incomplete story
    /// mission from the city in dictionary order, even one that is not yet available.
    /// </summary>
    public Mission GetStoryMissionForCity(string cityId) {
        Mission mission = _activeMissions.Find(x =>
        {
            return x.reference.sourceEntityId == cityId && x.isStory;
        });
        if (mission == null) {
            var notStarted = _missionDict.FirstOrDefault(x => 
            {
                return x.Value.isStory && (x.Value.sourceEntityId == cityId) && !(x.Value.isCompleted);
            }  
            );
            if (notStarted.Value != null) {
                mission = notStarted.Value;
            }
        }
        return mission;
    }

    /// <summary>
    /// The first active, incomplete city mission in reference order. UpdateMissionMarkers places
    /// the arrow for this mission.
    /// </summary>
    public Mission GetMarkedMission() {
        Mission mission = _activeMissions.Find(x =>
        {
            return x.isCityMission && !x.isCompleted;
        });
        return mission;
    }

    public Mission GetStoryMissionForCity(MapCity city) {
        return GetStoryMissionForCity(city.id);
    }

    public Mission GetMissionById(string missionId) {
        Mission mission = null;
        _missionDict.TryGetValue(missionId, out mission);
        return mission;
    }

    public Mission FindMissionByBattleId(string battleId) {
        Mission mission = null;
        _battleIdToMissionDict.TryGetValue(battleId, out mission);
        return mission;
    }

    public Mission GetMissionForMapEntity(MapEntity entity) {
        return _missionList.Find(x => x.targetEntityId == entity.id);
    }

    public Mission GetActiveMissionForMapEntity(MapEntity entity) {
        return _activeMissions.Find(x => x.targetEntityId == entity.id);
    }

    void DestroyMissionMapObjects(Mission mission) {
        if (mission == null || !mission.isRandom) {
            return;
        }
    }

    /// <summary>
    /// Battles that belong to no mission are ignored. Completion is reported after the result has
    /// been applied.
    /// </summary>
    public void OnEncounterFinished(DungeonOutput result) {
        Mission mission = FindMissionByBattleId(result.battleVisited.battleId);
        if (mission == null) {
            return;
        }
        mission.HandleBattleResult(result.battleVisited.battleRef, result.battleResult);
        if (mission.isCompleted) {
            mapCtx.app.socialHandler.ReportCompleteMission(mission.id, false);
        }
    }

    /// <summary>
    /// The blocker is opened and the cooldown registered before the active list is rebuilt and a
    /// full save is flagged.
    /// </summary>
    public void HandleMissionCompleted(Mission mission, MissionDifficulty difficulty) {
        if (mission.isRandom) {
            DestroyMissionMapObjects(mission);
        }

        if (mission.reference.blockerId != string.Empty) {
            _mapCtx.UnblockBlocker(mission.reference.blockerId);
        }
        AddMissionTimer(mission, difficulty, false);
        UpdateActiveMissions();
        _mapCtx.app.saveFlags.Set(SaveManager.SaveType.All);
    }

    /// <summary>
    /// A replay registers a cooldown but neither unblocks nor rebuilds the active list.
    /// </summary>
    public void HandleReplayCompleted(Mission mission, MissionDifficulty difficulty) {
        if (mission.isRandom) {
            DestroyMissionMapObjects(mission);
        }
        AddMissionTimer(mission, difficulty, true);
        _mapCtx.app.saveFlags.Set(SaveManager.SaveType.All);
    }

    void AddMissionTimer(Mission mission, MissionDifficulty lastDifficulty, bool bReplay) {
        // Battles picks the battle whose cooldown applies. Null means no timer is set.
        BattleRef battleAfterCurrentDifficulty = mission.Battles(lastDifficulty, bReplay);
        if (battleAfterCurrentDifficulty == null) {
            return;
        }
        
        // The configured cooldown is multiplied by 60 and rounded, so 2.5 becomes 150.
        _mapCtx.app.globalTimers.RegisterTimerDurationFromNow(mission.timerId, Mathf.RoundToInt(battleAfterCurrentDifficulty.missionCooldownTime * 60));
        _mapCtx.app.globalTimers.AddTimerCallback(mission.timerId, HandleMissionTimer);
    }

    public Mission GetMissionByTimerId(string timerId) {
        // Drops the first eight characters and looks up the rest as a mission id. If that fails,
        // it scans for an equal timerId. Ids shorter than eight characters make Remove throw.
        string missionId = timerId.Remove(0, 8);
        Mission mission = GetMissionById(missionId);
        if (mission == null) {
            foreach (Mission m2 in _missionList) {
                if (m2.timerId == timerId) {
                    mission = m2;
                    break;
                }
            }
        }
        return mission;
    }

    /// <summary>
    /// Unknown timers stay registered. A known timer is unregistered, the map is notified only when
    /// started, and the active list is rebuilt.
    /// </summary>
    public void HandleMissionTimer(string timerId) {
        Mission mission = GetMissionByTimerId(timerId);
        if (mission == null) {
            return;
        }

        _mapCtx.app.globalTimers.UnregisterTimer(timerId);
        if (_mapCtx.started) {
            _mapCtx.HandleMissionCooldown(mission);
        }
        
        UpdateActiveMissions();
    }

    /// <summary>
    /// Stars are summed over all missions, available or not.
    /// </summary>
    public void UpdateActiveMissions() {
        _activeMissions.Clear();
        _starsCollected = 0;
        foreach (Mission mission in _missionList) {
            if (IsMissionAvailable(mission)) {
                _activeMissions.Add(mission);
            }
            _starsCollected += mission.stars;
        }
    }

    public bool CanPlayMission(Mission mission) {
        var isNewMission = false;
        var state = _mapCtx.app.globalTimers.CheckTimer(mission.timerId, out isNewMission);
        // Playable when the timer is absent, or present with CheckTimer's out flag set.
        var canPlayTimeMission = (state == TimerState.Present && isNewMission) || state == TimerState.NotPresent;
        return IsMissionAvailable(mission) && canPlayTimeMission;
    }

    /// <summary>
    /// Every non-empty requires id must name a completed mission.
    /// </summary>
    public bool IsMissionAvailable(Mission mission) {
        bool isAllRequirementsCompleted = true;
        foreach (string requirementMissionId in mission.reference.requires) {
            if (string.IsNullOrEmpty(requirementMissionId)) {
                continue;
            }
            if (!GetMissionById(requirementMissionId).isCompleted) {
                isAllRequirementsCompleted = false;
                break;
            }
        }
        if (!isAllRequirementsCompleted) {
            return false;
        }
        
        // Empty dependsOn ids are skipped, and unknown or completed ones count as done. Example:
        // three ids, one unknown and one completed, gives 2, which passes a minDependencies of 2.
        int doneDependenciesCount = 0;
        foreach (string dependsOnMissionId in mission.reference.dependsOn) {
            if (string.IsNullOrEmpty(dependsOnMissionId)) {
                continue;
            }
            Mission dependsOnMission = GetMissionById(dependsOnMissionId);
            if (dependsOnMission == null || dependsOnMission.isCompleted) {
                doneDependenciesCount++;
            }
        }
        if (doneDependenciesCount < mission.reference.minDependencies) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True if an active non-city mission comes from the city, or an active mission targets it.
    /// </summary>
    public bool DoesCityHasMissions(MapCity city) {
        foreach (Mission m in _activeMissions) {
            if (m.sourceEntityId == city.id && !m.isCityMission) {
                return true;
            }
        }
        return GetCityMission(city) != null;
    }

    /// <summary>
    /// Reads the field, so no marker is created. Without a marker the result is the zero vector.
    /// </summary>
    public Vector3 GetMarkerPosition() {
        return _missionMarker == null ? Vector3.zero : _missionMarker.position;
    }

    public void OnMapShown() {
        UpdateMissionMarkers();
    }

    /// <summary>
    /// Marks every mission completed on Easy with manually unlocked stars, then rebuilds the list
    /// and flags map and mission saves.
    /// </summary>
    public void UnlockAllMissions() {
        foreach (Mission m in _missionList) {
            m.completedDifficulty = MissionDifficulty.Easy;
            m.starsUnlockedManually = true;
        }
        UpdateActiveMissions();
        _mapCtx.app.saveFlags.Set(SaveManager.SaveType.Map | SaveManager.SaveType.Missions);
    }

    /// <summary>
    /// Removes the marker when there is no marked mission or the map is not started. Otherwise it
    /// places the marker on the city's token, and removes it when that city or token is missing.
    /// </summary>
    public void UpdateMissionMarkers() {
        Mission mission = GetMarkedMission();
        if (mission == null || _mapCtx == null || !_mapCtx.started) {
            _missionMarkerObject = null;
            return;
        }

        string missionTargetEntityId = mission.isCityMission ? mission.targetEntityId : mission.sourceEntityId;
        MapEntity mapEntity = _mapCtx.entities.Get<MapCity>(missionTargetEntityId);
        if (mapEntity == null || mapEntity.childToken == null) {
            _missionMarkerObject = null;
            return;
        }

        Vector3 markerPosition = mapEntity.childToken.position;
        _missionMarkerObject.position = markerPosition;
    }

    /// <summary>
    /// Adds a notification for each mission whose timer is present and whose CheckTimer out flag is
    /// false. A TimeLeft of TimeSpan.MinValue is skipped.
    /// </summary>
    public void AddMissionSystemLocalNotifications(List<GameNotifications.LocalNotification> notifications) {
        foreach (Mission mission in _missionList) {
            bool isTimerInfinite;
            bool isTimerPresent = (mapCtx.app.globalTimers.CheckTimer(mission.timerId, out isTimerInfinite) != TimerState.NotPresent);
            if (isTimerPresent && !isTimerInfinite) {
                var timeToGo = mapCtx.app.globalTimers.TimeLeft(mission.timerId);
                if (timeToGo == System.TimeSpan.MinValue) {
                    continue;
                }
                var message = Strings.GetString("IDS_MISSION_NOTIFICATION");
                var notif = new GameNotifications.LocalNotification(timeToGo, message, LocalNotificationType.MISSION);
                notifications.Add(notif);
            }
        }
    }

    /// <summary>
    /// Searches all missions, active or not.
    /// </summary>
    public bool HasUncompletedStoryMission(MapEntity mapEntity) {
        return _missionList.Find(x => {
            return x != null &&
                   x.isStory &&
                   !x.isCompleted &&
                   x.targetEntityId == mapEntity.id; }) != null;
    }

}
