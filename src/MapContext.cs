/*
 * Map-screen context that owns the map's entity list and the state derived from it: map, hero,
 * hero token, class filters and interactive objects. It also owns the view processes and actions
 * that run while the map is shown. StartUp activates the view and UI bars; Shutdown hides them,
 * tears the view down and returns the chosen encounter info. In between, callers create or destroy
 * dynamic encounters, report finished dungeons, unblock blockers, place timer and star visuals,
 * and collect mine notifications. Handle_MapEntitiesReload must run after every entity list
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapContextStartUpProfile : ContextStartUpProfile
{
    public BattleInfo encounterVisited;
    public BattleResult battleResult;
}

public class MapContext : Context
{
    public FogOfWarBase fogOfWar;

    public EntityList entities;
    public List<EntityConfiguration> configurations;
    public List<MapInteractiveObject> interactiveObjects;

    public Map map;
    public MapHero hero;

    public Token heroToken;

    /// <summary>
    /// Set by MapAction_MeetMine each time the hero meets a mine.
    /// </summary>
    public MapMine lastMineVisited;

    public EntityClassFilter<Token> filter_allTokens;
    public EntityClassFilter<Trigger> filter_allTriggers;
    
    /// <summary>
    /// True when StartUp received non-null input data.
    /// </summary>
    public bool startAfterDungeon { get; private set; }

    /// <summary>
    /// Reads the camera from the MapCameraController view process, which ActivateView adds.
    /// </summary>
    public override UnityEngine.Camera mainCamera {
        get {
            var cameraController = viewProcesses.Get<MapCameraController>();
            return cameraController.mainCamera;
        }
    }

    /// <summary>
    /// View processes are created in ActivateView, then terminated and cleared in DeactivateView;
    /// lookups are by type.
    /// </summary>
    public MultiTypedList<GameProcess> viewProcesses = new MultiTypedList<GameProcess>();
    public MultiTypedList<GameAction> viewActions = new MultiTypedList<GameAction>();

    /// <summary>
    /// Set by SetChosenEncounterInfo and returned by Shutdown; it keeps its value until set again.
    /// </summary>
    DungeonInput _chosenEncounterInfo;

    public class BattleStartInfo
    {
        public MapContext ctx;
        public BattleInfo? battle;
        public Mission mission;
        public int stage;
    }

    public BattleStartInfo battleToResume;

    public MapContext(App app)
        : base(app)
    {
    }

    public override string Name()
    {
        return "Map";
    }

    public override void Initialize()
    {
        // Initialization is delegated to MapAction_InitializeContext, which starts immediately.
        new MapAction_InitializeContext(this).Start();
    }

    /// <summary>
    /// Reloads following entitites: Map, Hero, Heros' token
    /// </summary>
    public void Handle_MapEntitiesReload()
    {
        // Must run after every replacement of entities; otherwise map, hero, heroToken, the
        // filters and the interactive objects still point into the old list.
        map = entities.Get<Map>();
        hero = entities.Get<MapHero>();

        heroToken = entities.FindEntityByTags<Token>(new string[] { hero.id });
        // The hero entity holds the saved position, and the token is moved to it here.
        heroToken.position = hero.position;

        filter_allTokens = new EntityClassFilter<Token>(entities);
        filter_allTriggers = new EntityClassFilter<Trigger>(entities);
        
        // Update links
        foreach (MapEntity mapEntity in entities.GetAll<MapEntity>())
        {
            // Links are resolved only after every entity is in the list, so an entity can link to
            // any other.
            mapEntity.UpdateLinks(this);
        }

        CollectInteractiveObjects();
    }

    public override void StartUp(object inputData)
    {
        base.StartUp(inputData);

        // Any non-null input counts as a start after a dungeon; null means a plain start.
        startAfterDungeon = (null != inputData);

        ActivateView();

        app.uiCtx.ShowTopBar(true);
        app.uiCtx.ShowOnMapButtonsBar(true);
        app.uiCtx.ShowOnMapStarsCounter(true);

        Input.multiTouchEnabled = false;
    }

    public override object Shutdown()
    {
        app.uiCtx.ShowTopBar(false);
        app.uiCtx.ShowOnMapButtonsBar(false);
        app.uiCtx.ShowOnMapStarsCounter(false);

        // The UI bars are hidden before base shutdown, and the view is torn down after it.
        base.Shutdown();

        DeactivateView();

        app.uiCtx.TEMP_UnloadOnMapAtlasTexture();

        // Returns whatever SetChosenEncounterInfo last stored, or null if it was never called.
        return _chosenEncounterInfo;
    }

    public DungeonInput GetLastChosenEncounterInfo()
    {
        return _chosenEncounterInfo;
    }

    void ActivateView()
    {
        // All processes are added before any starts, so each can find the others by type during
        // Start.
        viewProcesses.Add(new MapEventsResolver(this));
        viewProcesses.Add(new MapTriggersSpectator(this));
        viewProcesses.Add(new MapInputResolver(this));
        viewProcesses.Add(new MapOrdersResolver(this));
        viewProcesses.Add(new MapCameraController(this));
        viewProcesses.Add(new MapAchievementsWindowController(this));

        foreach (var process in viewProcesses.GetAll())
        {
            process.Start();
        }

        new MapAction_ActivateView(this).Start();
    }

    public void DeactivateView()
    {
        new MapAction_DeactivateView(this).Start();

        	// Actions are terminated before processes, then both lists are cleared so a later
        	// ActivateView starts empty.
        	foreach (var action in viewActions.GetAll())
        	{
        	action.Terminate();
        	}

        foreach (var process in viewProcesses.GetAll())
        {
            process.Terminate();
        }
        
        viewProcesses.Clear();
        viewActions.Clear();
    }

    public void CollectInteractiveObjects()
    {
        // The old list is cleared before being replaced, so anything still holding it sees it
        // empty.
        if (interactiveObjects != null && interactiveObjects.Count > 0)
        {
            interactiveObjects.Clear();
        }

        interactiveObjects = new List<MapInteractiveObject>();

        var allMapEntities = entities.GetAll<MapEntity>();

        foreach (var mapEntity in allMapEntities)
        {
            interactiveObjects.Add(new MapInteractiveObject(this, mapEntity));
        }
    }

    public MapInteractiveObject GetInteractiveObject(Token token)
    {
        // Linear search that returns null when no object wraps the token.
        return interactiveObjects.Find(i => i.token == token);
    }

    public MapInteractiveObject GetInteractiveObject(MapEntity entity)
    {
        return interactiveObjects.Find(i => i.mapEntity == entity);
    }

    public MapInteractiveObject GetInteractiveObject(Trigger trigger)
    {
        return interactiveObjects.Find(i => i.trigger == trigger);
    }

    public MapInteractiveObject CreateDynamicEncounter(BattleInfo info, Vector3 position, string targetTokenId)
    {
        string tokenId;
        string encounterTriggerId;
        string encounterId;

        // An empty target id derives all three ids from the encounter id; otherwise they derive
        // from the target id, and the token takes the target id itself. Example: encounter id e1
        // gives e1_token, e1_trigger and e1_encounter.
        if (targetTokenId == string.Empty)
        {
            // Generate ids

            tokenId = info.encounterId + "_token";
            encounterTriggerId = info.encounterId + "_trigger";
            encounterId = info.encounterId + "_encounter";

        }
        else
        {
            tokenId = targetTokenId;
            encounterId = targetTokenId + "_encounter";
            encounterTriggerId = targetTokenId + "_trigger";
        }

        // Create encounter

        var encounter = new MapEncounter();
        // The encounter is tagged with targetTokenId, which is empty in the generated-id case, and
        // has no outer entity.
        encounter.Configure(new MapEncounter.Configuration()
        {
            id = encounterId,
            tags = new string[] { targetTokenId },
            outterEntityId = string.Empty,
            battleId = info.battleRef.id
        });
        entities.Add(encounter);

        // Create token

        var token = new Token();
        // Token and trigger are tagged with, and owned by, the encounter id; this is how
        // FindEntityByTags and GetOutterEntity reach them from the encounter.
        var tokenCfg = new Token.Configuration()
        {
            id = tokenId,
            tags = new string[] { encounterId },
            outterEntityId = encounterId,
            type = Token.TokenType.SpawnedFromPrefab,
            prefabPath = "Entities/Map/Buildings/Map_mine_test",
            location = new Location()
            {
                scale = 1,
                position = position
            }
        };

        token.Configure(tokenCfg);

        // The token is bound to the scene before its location is copied into the trigger below.
        token.BindToScene();
        token.rotation = Quaternion.identity;

        entities.Add(token);

        // Create trigger

        var trigger = new Trigger();
        trigger.Configure(new Trigger.Configuration()
        {
            id = encounterTriggerId,
            tags = new string[] { encounterId },
            outterEntityId = encounterId,
            location = new Location(token.GetLocation()),
        });

        entities.Add(trigger);

        interactiveObjects.Add(new MapInteractiveObject(this, encounter));

        // The list cannot be empty after the Add above, so this returns the object just created.
        return (interactiveObjects.Count==0) ? null : interactiveObjects[interactiveObjects.Count - 1];
    }

    public void DestroyInteractiveObject(MapInteractiveObject obj)
    {
        if (obj == null) return;
        // Only objects not saved with the map are removed; saved objects and objects not in the
        // list are left alone.
        if (obj.shouldSerialize) return;
        if (interactiveObjects.IndexOf(obj) == -1) return;

        // Remove token

        if (obj.token != null)
        {
            // The token leaves the scene before it leaves the entity list.
            obj.token.RemoveFromScene();
            entities.Remove(obj.token);
        }

        // Remove trigger

        if (obj.trigger != null)
        {
            entities.Remove(obj.trigger);
        }

        if (obj.mapEntity != null)
        {
            entities.Remove(obj.mapEntity);
        }

        interactiveObjects.Remove(obj);
    }

    public void SetChosenEncounterInfo(BattleInfo info)
    {
        // Stores a new DungeonInput holding only the battle, for Shutdown to return.
        _chosenEncounterInfo = new DungeonInput()
        {
            battle = info
        };
    }

    public void DungeonFinished(DungeonOutput dungeonOut)
    {
        // The mission manager is told first; the mission lookup then decides between a plain
        // encounter and a mission target.
        missionManager.OnEncounterFinished(dungeonOut);

        var mission = missionManager.FindMissionByBattleId(dungeonOut.battleVisited.battleId);

        if (mission == null)
        {
            // this can be encounter battle
            // just register kill
            if (dungeonOut.battleVisited.MapEncounterId != string.Empty && dungeonOut.battleResult == BattleResult.Win)
            {
                var encounter = entities.Get<MapEncounter>(dungeonOut.battleVisited.MapEncounterId);
                if (encounter == null)
                {
                    return;
                }
                encounter.lastDefeatTime = app.globalTimers.CurrentTime();
                encounter.isLockedByMission = false;
            }
        }
        else
        {
            // The mission's target mine is found by tag and conquered only on a win.
            var mine = entities.FindEntityByTags<MapMine>(new string[]{mission.targetEntityId});

            if (mine != null && dungeonOut.battleResult == BattleResult.Win)
            {
                mine.Conquer(this);
            }

        }

        // Every path that reaches here reschedules local notifications and flags a full save.
        app.gameNotifications.ResetLocalNotifications();
        app.saveFlags.Set(SaveManager.SaveType.All);
    }

    public void UnblockAllBlockers()
    {
        var allBlockers = entities.GetAll<MapBlocker>();
        if (allBlockers == null)
        {
            return;
        }
        foreach (var blocker in allBlockers)
        {
            blocker.Unblock();
        }
        // The UI's item unlock level is recomputed from all blockers after unblocking.
        app.uiCtx.itemUnlockedLevel = GetMaxUnlockedItemsLevel();
    }

    public void UnblockBlocker(string blockerId)
    {
        var blocker = entities.Get<MapBlocker>(blockerId);
        if (blocker == null)
        {
            return;
        }
        blocker.Unblock();
        app.uiCtx.itemUnlockedLevel = GetMaxUnlockedItemsLevel();
    }

    public int GetMaxUnlockedItemsLevel()
    {
        int result = 0;
        var allBlockers = entities.GetAll<MapBlocker>();
        foreach (var blocker in allBlockers)
        {
            if (blocker.isBlocked == false
                && blocker.GetCfg().itemsUnlockLevel > result)
            {
                result = blocker.GetCfg().itemsUnlockLevel;
            }
        }
        // One above the highest itemsUnlockLevel among unblocked blockers; with none unblocked, or
        // all levels at 0 or below, it is 1. Example: unblocked levels 2 and 5 give 6.
        return result + 1;
    }

    public void SetEncounterState(MapEncounter encounter, bool visible, bool enabled)
    {
        // Token
        var token = entities.FindEntityByTags<Token>(new string[]{ encounter.id });
        if (token != null)
        {
            token.interactive = enabled;
            token.visible = visible;
        }

        // Trigger
        var trigger = entities.FindEntityByTags<Trigger>(new string[]{ encounter.id });
        if (trigger != null)
        {
            // The trigger fires only when the encounter is both enabled and visible, while the
            // token's interactive and visible flags each follow one input.
            trigger.enabled = enabled && visible;
        }
    }
    
    public void AddTimerVisual(MapEntity entity)
    {
        // Entities without a child token get no visual.
        if (entity.childToken == null)
        {
            return;
        }

        var timerId = entity.GetMapTimerId(this);

        var prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + "MapTimestamp");
        var timerVisual = GameObjectCache.Instantiate(prefab);
        var pos = entity.childToken.position;
        var visualTransform = timerVisual.GetComponent<Transform>();
        // The timer visual sits 11 units above the token; star visuals use 9.
        visualTransform.position = pos + new Vector3(0f, 11f, 0f);
        
        var comp = timerVisual.GetComponent<TimerTicker>();
        comp.Init(timerId);
    }
    
    public void AddStarsVisual(MapEntity entity, int stars)
    {
        if (entity.childToken == null)
        {
            return;
        }
        // Unlike AddTimerVisual, stars also need a camera controller and a camera; if either is
        // missing, no visual is added.
        var mapCamController = viewProcesses.Get<MapCameraController>();
        if (mapCamController == null)
        {
            return;
        }
        var mainCam = mapCamController.mainCamera;
        if (mainCam == null)
        {
            return;
        }

        var prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + "MapStarsVisual");
        var starsVisual = GameObjectCache.Instantiate(prefab);
        var pos = entity.childToken.position;
        var visualTransform = starsVisual.GetComponent<Transform>();
        visualTransform.position = pos + new Vector3(0f, 9f, 0f);
        
        var comp = starsVisual.GetComponent<MapStarsVisual>();
        comp.Initialize(stars);
    }

    public bool IsHeroOnScreen()
    {
        Vector3 heroViewPos = viewProcesses.Get<MapCameraController>().mainCamera.WorldToViewportPoint(heroToken.position);

        // Bounds are strict, so a hero exactly on the viewport edge counts as off screen. Example:
        // viewport x 0.5 and y 1.0 returns false.
        return (heroViewPos.x < 1 && heroViewPos.x > 0 &&
            heroViewPos.y < 1 && heroViewPos.y > 0);
    }

    public void HandleMissionCooldown(Mission mission)
    {
        // A null lookup of the mission's target id ends the method with no visual change.
        var mapEntity = entities.GetLooseType<MapEntity>(mission.targetEntityId);
        if (mapEntity == null)
            return;

        UpdateMapEntityVisualState(mapEntity);

        if (mapEntity is MapEncounter)
        {
            // Only encounters get a star visual, showing the mission's stars.
            AddStarsVisual(mapEntity, mission.stars);
        }
    }

    public void UpdateMapEntityVisualState(MapEntity entity)
    {
        var interactive = GetInteractiveObject(entity);
        if (interactive != null)
        {
            interactive.UpdateVisualState();
        }
    }

    public void AddMineLocalNotifications(List<GameNotifications.LocalNotification> notifications)
    {
        List<MapMine> mines = new List<MapMine>(entities.GetAll<MapMine>());
        foreach (var mine in mines)
        {
            bool checkResult;
            // A notification is queued only for a timer that exists and has not yet passed its
            // check.
            bool isPresent = app.globalTimers.CheckTimer(mine.GetGrabTimerId(), out checkResult) != TimerState.NotPresent;
            if (isPresent && !checkResult)
            {
                TimeSpan timeleft = app.globalTimers.TimeLeft(mine.GetGrabTimerId());
                // A TimeSpan.MinValue result skips the rest of this mine, including its overtake
                // timer.
                if (timeleft == TimeSpan.MinValue) continue;
                GameNotifications.LocalNotification not = new GameNotifications.LocalNotification(timeleft, Zenmetor.Localization.Strings.GetString("IDS_MINE_GRAB_NOTIFICATION"), LocalNotificationType.MINE_GRAB);
                notifications.Add(not);
            }
            isPresent = app.globalTimers.CheckTimer(mine.GetOvertakeTimerId(), out checkResult) != TimerState.NotPresent;
            if (isPresent && !checkResult)
            {
                TimeSpan timeleft = app.globalTimers.TimeLeft(mine.GetOvertakeTimerId());
                if (timeleft == TimeSpan.MinValue) continue;
                GameNotifications.LocalNotification not = new GameNotifications.LocalNotification(timeleft, Zenmetor.Localization.Strings.GetString("IDS_MINE_OVERTAKE_NOTIFICATION"), LocalNotificationType.MINE_OVERTAKE);
                notifications.Add(not);
            }
        }
    }
}
