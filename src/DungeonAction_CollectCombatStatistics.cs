/// <summary>
/// Asks the statistics resolver to record combat statistics for the given checkpoint and finishes
/// in the same call, so it never waits.
/// </summary>
public class DungeonAction_CollectCombatStatistics : GameAction {
	DungeonContext ctx;

	DungeonStatisticsResolver.CheckPoint _checkPoint;

	public DungeonAction_CollectCombatStatistics(DungeonContext ctx, DungeonStatisticsResolver.CheckPoint checkPoint) {
		this.ctx = ctx;
		_checkPoint = checkPoint;
	}

	public override void Start() {
		base.Start();		
		ctx.processes.Get<DungeonStatisticsResolver>().CollectCombatStatistics(_checkPoint);
		Finish();
	}
}
