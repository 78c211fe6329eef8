/// <summary>
/// Sets every loot item blinking with the frequencies, duration and colour from the loot config,
/// then finishes at once without waiting for the blinking to end.
/// </summary>
public class DungeonAction_BlinkLoot : GameAction {
	DungeonContext _ctx;

	public DungeonAction_BlinkLoot(DungeonContext ctx) {
		_ctx = ctx;
	}

	public override void Start() {
		base.Start();

		foreach (DungeonLoot loot in _ctx.processes.Get<DungeonLootResolver>().filter_allLoot) {
			loot.blinker.blinkBeginFreq = App.Conf().loot.blinkingFrequencyOnStart;
			loot.blinker.blinkEndFreq = App.Conf().loot.blinkingFrequencyOnEnd;
			loot.blinker.blinkingDuration = App.Conf().loot.blinkingDuration;
			loot.blinker.blinkColor = App.Conf().loot.blinkingColor;
			loot.blinker.Run();
		}
		Finish();
	}
}
