/// <summary>
/// Game action that stays running until the handler's actor either comes out of stun or is killed.
/// It listens for both on the ActorsResolver events and detaches them on release.
/// </summary>
public class DungeonAction_ActorWaitFinishStun : GameAction {
	DungeonContext _ctx;

	Actor _actor;
	IActorHandler _actorHandler;

	public DungeonAction_ActorWaitFinishStun(DungeonContext ctx, IActorHandler actorHandler) {
		_actorHandler = actorHandler;
		_ctx = ctx;
	}

	void Handle_StunFinished(Actor actor, ActorStunProfile profile) {
		// Stun events fire for every actor, so the identity check keeps only the tracked one.
		if (actor == _actor) {
			Finish();
		}
	}

	void Handle_ActorKilled(Actor target) {
		if (target == _actor) {
			Finish();
		}
	}

	public override void Start() {
		// The actor is resolved when the action starts, not in the constructor. A dead actor
		// finishes at once without subscribing.
		_actor = _actorHandler.GetActor();
		if (!_actor.isAlive) {
			Finish();
			return;
		}
		_ctx.processes.Get<ActorsResolver>().events.OnStunFinished += Handle_StunFinished;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;

		base.Start();
	}

	protected override void Release() {
		_ctx.processes.Get<ActorsResolver>().events.OnStunFinished -= Handle_StunFinished;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
