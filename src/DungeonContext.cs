using System.Collections.Generic;

/// <summary>
/// Data handed back when leaving the dungeon: the battle visited and its result.
/// </summary>
public class DungeonOutput : ContextStartUpProfile
{
    public BattleInfo battleVisited;
    public BattleResult battleResult;
}


/// <summary>
/// Start-up data for entering a dungeon: which battle to load.
/// </summary>
public class DungeonInput : ContextStartUpProfile
{
    public BattleInfo battle;
}


/// <summary>
/// State and processes of a battle: the dungeon's entities, the battle being played and the
/// resolvers that run it. StartUp takes a DungeonInput; Shutdown hands back a DungeonOutput.
/// </summary>
public class DungeonContext : Context
{
    public enum TypeMessage
    {
        WAVE
    }

    /// <summary>
    /// Events of the battle as a whole.
    /// </summary>
    public class Events
    {
        public System.Action OnRessurectFinished;
    }

    public EntityList entities;
    public List<EntityConfiguration> configurations;
    public EntityClassFilter<Token> filter_allTokens;

    public MultiTypedList<GameProcess> processes = new MultiTypedList<GameProcess>();

    public Events events;

    public BattleInfo currentBattle;
    public DungeonEncounter encounter;
    public DungeonRoom currentRoom;

    private DungeonAction_StartupDungeon _startup;
    private BattleResult _battleResult = BattleResult.Invalid;
    private int _revivesPerformed;

    public DungeonContext(App app)
        : base(app)
    {
    }

    public override string Name()
    {
        return "Dungeon";
    }

    public override UnityEngine.Camera mainCamera
    {
        get
        {
            var cameraController = processes.Get<DungeonCameraController>();
            return cameraController == null ? null : cameraController.mainCamera;
        }
    }

    /// <summary>
    /// True when the battle belongs to a mission rather than a free map encounter.
    /// </summary>
    public bool isInMission
    {
        get { return missionManager.FindMissionByBattleId(currentBattle.battleId) != null; }
    }

    public override void Initialize()
    {
        CreateEntities();
    }

    private void CreateEntities()
    {
        entities = new EntityList();
        configurations = new List<EntityConfiguration>();
        filter_allTokens = new EntityClassFilter<Token>(entities);
        events = new Events();
        encounter = null;
        currentRoom = null;
    }

    public override void StartUp(object profile)
    {
        base.StartUp(profile);

        DungeonInput input = profile as DungeonInput;
        currentBattle = input.battle;
        _battleResult = BattleResult.Invalid;
        _revivesPerformed = 0;

        app.atMap = false;
        app.inCombat = true;

        CreateEntities();

        // Resolvers look each other up through processes, some already in their constructors, so
        // they are added in this order and started only when all are there.
        processes.Add(new ActorsResolver(this));
        processes.Add(new ActorsSpawner(this));
        processes.Add(new DungeonFlowResolver(this));
        processes.Add(new DungeonStagesResolver(this));
        processes.Add(new DungeonSpawnResolver(this));
        processes.Add(new DungeonLootResolver(this));
        processes.Add(new DungeonPathfindingResolver(this));
        processes.Add(new DungeonStatisticsResolver(this));
        processes.Add(new DungeonEventsResolver(this));
        processes.Add(new CombatInputResolver(this));
        processes.Add(new TransitionInputResolver(this));
        processes.Add(new DungeonCameraController(this));

        foreach (var process in processes.GetAll())
        {
            process.Start();
        }

        // Combat takes several fingers at once, unlike the map.
        UnityEngine.Input.multiTouchEnabled = true;

        _startup = new DungeonAction_StartupDungeon(this);
        _startup.Start();
    }

    public override object Shutdown()
    {
        // App.Restart shuts down every context, started or not.
        if (!started)
        {
            return null;
        }

        if (_startup != null && _startup.actionState <= ActionState.Started)
        {
            _startup.Terminate();
        }
        _startup = null;

        base.Shutdown();

        app.inCombat = false;
        UnityEngine.Time.timeScale = 1f;

        // Processes stop in the reverse order of their start, so none outlives one it uses.
        var all = new List<GameProcess>(processes.GetAll());
        all.Reverse();
        foreach (var process in all)
        {
            if (process.actionState <= ActionState.Started)
            {
                process.Terminate();
            }
        }
        processes.Clear();

        entities.Clear();
        configurations.Clear();
        encounter = null;
        currentRoom = null;

        return new DungeonOutput()
        {
            battleVisited = currentBattle,
            battleResult = _battleResult
        };
    }

    /// <summary>
    /// The battle and its result, as the map and the mission manager take it; the result is also
    /// what Shutdown hands back.
    /// </summary>
    public DungeonOutput GetDungeonOutput(BattleResult result)
    {
        _battleResult = result;
        return new DungeonOutput()
        {
            battleVisited = currentBattle,
            battleResult = result
        };
    }

    public string GetMessage(TypeMessage type)
    {
        switch (type)
        {
            case TypeMessage.WAVE:
                return Zenmetor.Localization.Strings.GetString("IDS_COMBAT_WAVE");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// From world space of the dungeon camera to world space of the UI camera.
    /// </summary>
    public UnityEngine.Vector3 WorldToUIPosition(UnityEngine.Vector3 worldPosition)
    {
        return UnityUtils.GameToUI(mainCamera, worldPosition);
    }

    /// <summary>
    /// Hard price of reviving one hero: the battle's minimum, doubled by each revive already
    /// bought in this battle, up to its maximum.
    /// </summary>
    public int GetHeroReviveHardPriceForCurrentBattle()
    {
        return GetRevivePrice(currentBattle.battleRef.reviveHeroHardMin, currentBattle.battleRef.reviveHeroHardMax);
    }

    /// <summary>
    /// Hard price of reviving the whole party, rising like the hero price.
    /// </summary>
    public int GetPartyReviveHardPriceForCurrentBattle()
    {
        return GetRevivePrice(currentBattle.battleRef.revivePartyHardMin, currentBattle.battleRef.revivePartyHardMax);
    }

    private int GetRevivePrice(int min, int max)
    {
        long price = min;
        for (int i = 0; i < _revivesPerformed && price < max; i++)
        {
            price *= 2;
        }
        return (int)System.Math.Min(price, (long)System.Math.Max(min, max));
    }

    public void RevivePerformed()
    {
        _revivesPerformed++;
    }

    /// <summary>
    /// Plays the battle again from its start, behind the loading screen.
    /// </summary>
    public void Restart()
    {
        GameAnalytics.LogFlurry_DUNGEON_RESTART(this);
        RegisterDefeat();

        DungeonInput input = new DungeonInput() { battle = currentBattle };
        LoadingSplashRotator.RotateLoadingScreen(LoadingTipRef.Context.DUNGEON, currentBattle.battleRef.loadingTags, currentBattle.battleRef.loadingKey);

        new ActionLoadingSplashTurnOn(delegate
        {
            Shutdown();
            app.StartGC();
            StartUp(input);
        }).Start();
    }

    /// <summary>
    /// Leaves the battle as lost and goes back to the map.
    /// </summary>
    public void Retreat()
    {
        RetreatPreparation();
        app.SwitchToMapScreenFromDungeon();
    }

    /// <summary>
    /// Books the leaving of the battle as a loss, before the caller switches to another context.
    /// </summary>
    public void RetreatPreparation()
    {
        GameAnalytics.LogFlurry_DUNGEON_QUIT(this);
        RegisterDefeat();
    }

    private void RegisterDefeat()
    {
        app.coreCtx.analytics.loseAmountInRow++;
        app.coreCtx.analytics.winAmountInRow = 0;

        if (app.coreCtx.isTutorial)
        {
            GetDungeonOutput(BattleResult.Lose);
        }
        else
        {
            app.mapCtx.DungeonFinished(GetDungeonOutput(BattleResult.Lose));
        }
    }
}
