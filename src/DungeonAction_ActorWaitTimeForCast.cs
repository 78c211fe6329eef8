/// <summary>
/// Game action that waits until the actor's autopilot reports it can cast an ability, or until the
/// actor is killed. It re-checks on every resolver update.
/// </summary>
public class DungeonAction_ActorWaitTimeForCast : GameAction {
	Actor _actor;
	DungeonContext _ctx;

	public DungeonAction_ActorWaitTimeForCast(DungeonContext ctx, Actor actor) {
		_actor = actor;
		_ctx = ctx;
	}

	void Handle_Update() {
		if (_actor.GetAutopilot().canCastAbility) {
			Finish();
		}
	}

	void Handle_ActorKilled(Actor target) {
		if (target == _actor) {
			Finish();
		}
	}

	public override void Start() {
		// A dead actor, or one that can already cast, finishes at once without subscribing to
		// updates.
		if (!_actor.isAlive) {
			base.Start();
			Finish();
			return;
		}
		if (_actor.GetAutopilot().canCastAbility) {
			base.Start();
			Finish();
			return;
		}
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
		_ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
		base.Start();
	}
	
	protected override void Release() {
		_ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		base.Release();
	}
}
