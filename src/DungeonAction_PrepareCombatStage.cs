/// <summary>
/// Builds the pre-spawn steps for a combat stage. If the spawn resolver creates a custom combat for
/// this stage and room, that combat is stored on the resolver and its prespawn sequence is used.
/// Otherwise the general pre-spawn sequence is generated from the stage configuration.
/// </summary>
public class DungeonAction_PrepareCombatStage : ActionSequence
{
	private DungeonContext _ctx;
	private CombatStage _stage;
	private DungeonRoom _room;

    public DungeonAction_PrepareCombatStage(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;
        _stage = stage;
        _room = room;
    }

    public override void Start()
    {
        var spawnResolver = _ctx.processes.Get<DungeonSpawnResolver>();
        var combat = _stage.GetCfg();

        var customCombat = spawnResolver.CreateCustomCombat(_stage, _room);
        if (customCombat != null)
        {
            // Stored on the resolver so that the process step can pick up its combat sequence
            // later.
            spawnResolver.customCombat = customCombat;
            var prespawn = customCombat.GetPrespawnSequence();
            if (prespawn != null)
            {
                Add(prespawn);
                base.Start();
                return;
            }
        }
        
		Add(spawnResolver.GenerateGeneralPreSpawnSequence(combat, _room, false));
        base.Start();
    }
}
