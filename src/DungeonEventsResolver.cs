/// <summary>
/// Watches the party: when the last hero falls it runs the defeat flow (isFail while it runs), and
/// StartRessurect runs the party resurrection (isRessurect while it runs), telling
/// DungeonContext.events when it is over.
/// </summary>
public class DungeonEventsResolver : GameProcess
{
    private DungeonContext _ctx;
    private ActorsResolver _actorsResolver;

    private GameAction _failAction;
    private GameAction _ressurectAction;

    public bool isFail { get; private set; }
    public bool isRessurect { get; private set; }

    public DungeonEventsResolver(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        _actorsResolver = _ctx.processes.Get<ActorsResolver>();
        _actorsResolver.events.OnAllHeroesKill += Handle_AllHeroesKilled;
        base.Start();
    }

    private void Handle_AllHeroesKilled()
    {
        // A resurrection in progress brings the party back, so it is not a defeat.
        if (isFail || isRessurect)
            return;

        isFail = true;
        _failAction = new DungeonAction_HandleCombatFail(_ctx);
        // The defeat flow ends either with the player's choice or, if a hero came back meanwhile,
        // terminated.
        _failAction.OnFinish += Handle_FailEnded;
        _failAction.OnTerminate += Handle_FailEnded;
        _failAction.Start();
    }

    private void Handle_FailEnded(GameAction action)
    {
        action.OnFinish -= Handle_FailEnded;
        action.OnTerminate -= Handle_FailEnded;
        if (_failAction == action)
        {
            _failAction = null;
            isFail = false;
        }
    }

    /// <summary>
    /// Brings the whole party back at the room's resurrection formation.
    /// </summary>
    public void StartRessurect()
    {
        if (isRessurect)
            return;

        isFail = false;
        isRessurect = true;
        _ressurectAction = new DungeonAction_HandleRessurection(_ctx);
        _ressurectAction.OnFinish += Handle_RessurectFinished;
        _ressurectAction.Start();
    }

    private void Handle_RessurectFinished(GameAction action)
    {
        action.OnFinish -= Handle_RessurectFinished;
        _ressurectAction = null;
        isRessurect = false;
        LangUtils.InvokeEvent(_ctx.events.OnRessurectFinished);
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            _actorsResolver.events.OnAllHeroesKill -= Handle_AllHeroesKilled;
        }
        if (_failAction != null)
        {
            _failAction.OnFinish -= Handle_FailEnded;
            _failAction.OnTerminate -= Handle_FailEnded;
            if (_failAction.actionState <= ActionState.Started)
                _failAction.Terminate();
            _failAction = null;
        }
        if (_ressurectAction != null)
        {
            _ressurectAction.OnFinish -= Handle_RessurectFinished;
            if (_ressurectAction.actionState <= ActionState.Started)
                _ressurectAction.Terminate();
            _ressurectAction = null;
        }
        isFail = false;
        isRessurect = false;
        base.Release();
    }
}
