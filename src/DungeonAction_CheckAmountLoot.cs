/// <summary>
/// Game action that waits until no loot remains, re-checking the loot filter on every Unity
/// application update.
/// </summary>
public class DungeonAction_CheckAmountLoot : GameAction {
	DungeonContext _ctx;

	DungeonLootResolver _lootResolver;

	public DungeonAction_CheckAmountLoot(DungeonContext ctx) {
		_ctx = ctx;
		// Looked up once here, so the loot resolver must already be registered when the action is
		// constructed.
		_lootResolver = ctx.processes.Get<DungeonLootResolver>();
	}

	public void Handle_Update() {
		if (_lootResolver.filter_allLoot.Get().Count == 0) {
			Finish();
			return;
		}
	}

	public override void Start() {
		base.Start();

		if (_lootResolver.filter_allLoot.Get().Count == 0) {
			Finish();
			return;
		}
		_ctx.app.unityApplication.OnUpdate += Handle_Update;
	}

	protected override void Release() {
		_ctx.app.unityApplication.OnUpdate -= Handle_Update;
		base.Release();
	}
}
