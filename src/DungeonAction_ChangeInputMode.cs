/// <summary>
/// Sets the combat input resolver's input mode to the value given at construction and finishes in
/// the same Start call.
/// </summary>
public class DungeonAction_ChangeInputMode : GameAction
{
	private DungeonContext _ctx;
	private CombatInputResolver.InputMode _mode;

    public DungeonAction_ChangeInputMode(DungeonContext ctx, CombatInputResolver.InputMode mode)
    {
        _ctx = ctx;
        _mode = mode;
    }

    public override void Start()
    {
	    base.Start();
	    _ctx.processes.Get<CombatInputResolver>().inputMode = _mode;
	    Finish();
    }
}
