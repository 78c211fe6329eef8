/// <summary>
/// Keeps a monster team that is down to healers from stalling. While both monsters and monster
/// healers exist, it turns one healer into an attacker whenever every remaining monster is a
/// healer, and it re-checks after each kill.
/// </summary>
public class DungeonAction_TurningHealersToAttackers : GameAction
{
	private DungeonContext ctx;
	private ActorsResolver _resolver;

    public DungeonAction_TurningHealersToAttackers(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    private bool CheckHealers()
    {
		if (_resolver.allMonsters.Count == 0 || _resolver.allMonsterHealers.Count == 0)
		{
			Finish();
			return false;
		}
		
		// in situation when only healers left
		if (_resolver.allMonsters.Count == _resolver.allMonsterHealers.Count)
		{
			_resolver.TurnAnyHealerToAttacker(Team.MONSTERS);
		}
		
		return true;
    }
    
    private void Handle_ActorKilled(Actor actor)
    {
	    if (!this.CheckHealers())
	    {
            Finish();
		}
    }

    public override void Start()
    {
        base.Start();

        _resolver = ctx.processes.Get<ActorsResolver>();
        if (!this.CheckHealers())
        {
            Finish();
            return;
		}

	    _resolver.events.OnActorKilled += Handle_ActorKilled;
	}

	protected override void Release()
	{
		if(actionState == ActionState.Started)
		{
			// Unsubscribed only while Started, the state in which Start subscribed.
			_resolver.events.OnActorKilled -= Handle_ActorKilled;
		}

		base.Release();
	}
}
