/// <summary>
/// Waits for a running resurrection. It finishes at once if the events resolver reports none,
/// otherwise when the context raises its resurrect-finished event; Release drops that subscription.
/// </summary>
public class DungeonAction_WaitResurrectEnd : GameAction
{
    private DungeonContext ctx;
    
    public DungeonAction_WaitResurrectEnd(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        if (!ctx.processes.Get<DungeonEventsResolver>().isRessurect)
        {
            Finish();
			return;
		}

	    ctx.events.OnRessurectFinished += Finish;
	}

	protected override void Release()
	{
		ctx.events.OnRessurectFinished -= Finish;
		
		base.Release();
	}
}
