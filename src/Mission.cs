/*
 * Runtime wrapper around a MissionRef that resolves its battle references, tracks the highest
 * difficulty completed, and reports stars, category and target entity. Battles are stored by
 * index: indexes 0 to 3 are normal battles by difficulty, and adding 4 selects the replay.
 * HandleBattleResult maps a won battle back to a difficulty and reports it to the MissionManager,
 * which also answers availability. Serialize and Deserialize exchange the completion state as
 * SaveData keyed by mission id.
 */
using System;
using System.Collections.Generic;

using Zenmetor.Localization;

using UnityEngine;

public class Mission
{
    [System.Xml.Serialization.XmlType("Mission.SaveData")]
    public struct SaveData
    {
        public string               Id;
        public bool                 StarsUnlockedManually;
        public MissionDifficulty    MaxDifficultyCompleted;
    };


    public string    id
    {
        get { return reference.id; }
    }

    public MissionRef         reference
    {
        get { return _ref; }
    }

    public MissionDifficulty completedDifficulty
    {
        get
        {
            return _maxCompletedDifficulty;
        }
        // Only ever raises the stored difficulty; a lower value is ignored, so completion cannot
        // go backwards through this setter.
        set
        {
            if (value > _maxCompletedDifficulty)
                _maxCompletedDifficulty = value;
        }
    }
    
    public string           timerId
    {
        get { return _timerId; }
    }
    
    public int              stars
    {
        get
        {
            // City and mine missions, and missions with no battles, report zero stars. Otherwise
            // stars are the difficulty value plus one; for example, a difficulty with value 1
            // gives 2.
            if (isCityMission || isMineMission || _ref.battleIds.Count == 0)
                return 0;
            return (int)_maxCompletedDifficulty + 1;
        }
    }
    
    public string           targetEntityId
    {
        // A mission with exactly one target returns it; otherwise it returns the id chosen by
        // UpdateTargetEntity.
        get { return string.IsNullOrEmpty(_singleEntityId) ?  _targetEntityId : _singleEntityId; }
    }
    
    public string           sourceEntityId
    {
        get { return _ref.sourceEntityId; }
    }
    
    public bool             starsUnlockedManually
    {
        get { return _starsUnlockedManually; }
        set { _starsUnlockedManually = value; }
    }
    
    public int              starsRequired
    {
        get { return _ref.requiredStars; }
    }
    
    public string           requiredHeroId
    {
        get { return _ref.requiredHeroId; }
    }
    
    public bool             isCityMission
    {
        get { return _ref.category == MissionCategory.CITY; }
    }

    public bool             isMineMission
    {
        get { return _ref.category == MissionCategory.MINE;
           }
    }
    
    public bool             isRandom
    {
        get { return _ref.category == MissionCategory.RANDOM; }
    }

    public bool             isStory
    {
        get { return _ref.category == MissionCategory.STORY; }
    }

    public bool             isCompleted
    {
        get { return _maxCompletedDifficulty > MissionDifficulty.Uncompleted; }
    }
    
    public bool             isElite
    {
        get { return _ref.isElite; }
    }
    
    
    public Mission(MissionRef reference, MissionManager mgr)
    {
        _mgr = mgr;

        _ref                = reference;

        _battleRefs         = new List<BattleRef>(_ref.battleIds.Count);

        for (int i = 0; i < _ref.battleIds.Count; ++i)
            _battleRefs.Add(Reference.Get<BattleRef>(_ref.battleIds[i]));

        // A single target is fixed here; for any other count this stays empty, and targetEntityId
        // uses the randomly chosen target instead.
        _singleEntityId     = _ref.targetEntityIds.Count == 1 ? _ref.targetEntityIds[0] : string.Empty;
        _timerId            = "mission_" + _ref.id;
    }
    
    public BattleRef           Battles(MissionDifficulty difficulty, bool isReplay)
    {

        // For example, difficulty value 2 played as a replay reads index 6.
        int index   = (int)difficulty + (isReplay ? 4 : 0);
        return _battleRefs[index];

    }

    public string BattleId(MissionDifficulty difficulty, bool isReplay)
    {
        return Battles(difficulty, isReplay).id;
    }
    
    public BattleInfo          GetEncounterInfo(MissionDifficulty difficulty, bool isReplay)
    {
        return new BattleInfo(BattleId(difficulty, isReplay));
    }
    
    public bool                IsAvailable()
    {
        return _mgr.IsMissionAvailable(this);
    }
    
    public bool                IsOfCategory(MissionCategory category)
    {
        return _ref.category == category; 
    }
    
    void                       UpdateTargetEntity()
    {
        // Picks a random target from the list, or an empty string when the list is empty.
        _targetEntityId = _ref.targetEntityIds.Count > 0 ? _ref.targetEntityIds[UnityEngine.Random.Range(0, _ref.targetEntityIds.Count)] : string.Empty;
    }

    public SaveData Serialize()
    {
        return new SaveData
        {
            Id                      = _ref.id,
            MaxDifficultyCompleted  = _maxCompletedDifficulty,
            StarsUnlockedManually   = _starsUnlockedManually,
        };
    }

    public void Deserialize(SaveData data)
    {
        // Save data for a different mission id is ignored.
        if (data.Id != _ref.id)
            return;

        // Writes the field directly, bypassing the setter, so a saved lower difficulty replaces a
        // higher one.
        _maxCompletedDifficulty = data.MaxDifficultyCompleted;
        _starsUnlockedManually  = data.StarsUnlockedManually;
    }

    public void HandleBattleResult(BattleRef battle, BattleResult result)
    {
        // Only wins count; any other result leaves the mission unchanged.
        if (result != BattleResult.Win)
            return;

        // Indexes above 3 are replays; for example, index 5 becomes difficulty 1 and goes to
        // HandleReplayCompleted without changing the stored maximum.
        int index      = _battleRefs.IndexOf(battle);
        if (index == -1)
            Debug.LogError("Can't find battle " + battle);

        bool isReplay = false;

        if (index > 3)
        {
            index      -= 4;
            isReplay    = true;
        }

        var difficulty = (MissionDifficulty) index;

        if (isReplay)
        {
            _mgr.HandleReplayCompleted(this, difficulty);
            return;
        }

        // A difficulty lower than the stored maximum only logs a warning, but the manager is
        // notified of completion in both cases.
        if (_maxCompletedDifficulty > difficulty)
        {
            Debug.LogWarning("Very odd occasion: how can you complete a mission on certain difficuly if you've completed it on higher already :) ");
        }
        else
            _maxCompletedDifficulty = difficulty;

            _mgr.HandleMissionCompleted(this, difficulty);
    }

    MissionRef      _ref;
    List<BattleRef> _battleRefs;
    string          _singleEntityId;
    string          _targetEntityId;
    string          _timerId;
    MissionManager  _mgr;
    bool            _starsUnlockedManually;
    MissionDifficulty _maxCompletedDifficulty = MissionDifficulty.Uncompleted;
}
