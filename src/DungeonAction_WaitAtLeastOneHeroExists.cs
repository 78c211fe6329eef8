/// <summary>
/// Finishes once a hero exists: at once if one is already present, otherwise when the resolver
/// reports an actor started.
/// </summary>
public class DungeonAction_WaitAtLeastOneHeroExists : GameAction {
	DungeonContext ctx;

	public DungeonAction_WaitAtLeastOneHeroExists(DungeonContext ctx) {
		this.ctx = ctx;
	}

	public override void Start() {
		base.Start();

		ActorsResolver resolver = ctx.processes.Get<ActorsResolver>();
		resolver.events.OnActorStarted += Handle_NewHeroStarted;

		if (resolver.allHeroes.Count > 0) {
			Finish();
		}
	}
	
	void Handle_NewHeroStarted(Actor actor) {
		// Any started actor finishes it; the handler does not check whether that actor is a hero.
		Finish();
	}
	
	protected override void Release() {
		// Unsubscribes only while the action is still in the Started state.
		if (actionState == ActionState.Started) {
			ctx.processes.Get<ActorsResolver>().events.OnActorStarted -= Handle_NewHeroStarted;
		}
		base.Release();
	}
}
