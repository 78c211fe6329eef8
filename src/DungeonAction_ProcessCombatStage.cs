/// <summary>
/// Runs a combat stage. It switches input to combat mode and shows all revive buttons. It then
/// appends either the pending custom combat sequence or the generally generated combat followed by
/// a step that hides the revive buttons. Every step is queued before base.Start, so they run in
/// order.
/// </summary>
public class DungeonAction_ProcessCombatStage : ActionSequence
{
	private DungeonContext ctx;
	private CombatStage stage;
	private CombatStage.Configuration combat;

    public DungeonAction_ProcessCombatStage(DungeonContext ctx, CombatStage stage)
    {
        this.ctx = ctx;
        this.stage = stage;
        this.combat = stage.GetCfg();
    }

    public override void Start()
    {
        var spawnResolver = ctx.processes.Get<DungeonSpawnResolver>();

        var input = ctx.processes.Get<CombatInputResolver>();
        actions.Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.COMBAT));
		actions.Add(new ActionCall(() =>
		{
			input.reviveButtons.SetVisibleAll(true);
		}));
		
        if (spawnResolver.customCombat != null)
        {
            var combatCustom = spawnResolver.customCombat.GetCombatSequence();
            if (combatCustom != null)
            {
                // Cleared once consumed, so a later stage without a custom combat takes the
                // general path.
                spawnResolver.customCombat = null;
                actions.Add(combatCustom);
                base.Start();
                return;
            }
        }
			actions.Add(spawnResolver.GenerateProcessCombat(stage, combat));
			actions.Add(new ActionCall(() =>
			{
				input.reviveButtons.SetVisibleAll(false);
			}));
		base.Start();
    }
}
