/// <summary>
/// Spawns a boss's custom wave. Start fetches the boss from its handler and finds the wave with the
/// given tag among the combat's custom waves. If the boss is dead or no wave matches, the sequence
/// starts empty and finishes at once. Otherwise the resolver's spawn sequence is added before
/// base.Start, so it runs as the only step.
/// </summary>
public class DungeonAction_BossSpawnCustomWave : ActionSequence
{
	private DungeonContext _ctx;
	private string _waveTag;
	private DungeonRoom _room;
	private CombatStage.Configuration _combat;
	private IActorHandler _bossHandler;
	private Actor _boss;

    public DungeonAction_BossSpawnCustomWave(DungeonContext ctx, IActorHandler bossHandler, CombatStage.Configuration combat, DungeonRoom room, string waveTag)
    {
        _ctx = ctx;
        _combat = combat;
        _room = room;
        _waveTag = waveTag;
        _bossHandler = bossHandler;
    }

    public override void Start()
    {
	    _boss = _bossHandler.GetActor();
        
        var customWave = DungeonSpawnResolver.GetWaveByTag(_combat.customWaves, _waveTag);
        if(!_boss.isAlive || customWave == null)
        {
            base.Start();
            Finish();
            return;
        }
        
	    Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateSpawnSequence(_room, customWave));
	    
	    base.Start();
	}
}
