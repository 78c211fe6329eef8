/// <summary>
/// Game action that waits until the handler's actor falls to a given health fraction or dies,
/// checking on each hp change that ActorsResolver reports.
/// </summary>
public class DungeonAction_ActorWaitPartHp : GameAction {
	DungeonContext _ctx;

	Actor _actor;
	IActorHandler _actorHandler;
	float _partHp;

	public DungeonAction_ActorWaitPartHp(DungeonContext ctx, IActorHandler actorHandler, float partHp) {
		_actorHandler = actorHandler;
		_ctx = ctx;
		_partHp = partHp;
	}

	void Handle_ActorChangedHp(Actor target) {
		if (target == _actor && _actor.GetState().partHp <= _partHp) {
			Finish();
		}
	}

	void Handle_ActorKilled(Actor target) {
		if (target == _actor) {
			Finish();
		}
	}

	public override void Start() {
		_actor = _actorHandler.GetActor();
		// The early exit compares with <, while the handler uses <=. With _partHp 0.5 and the
		// actor at exactly 0.5, Start subscribes and only finishes on a later hp change that
		// leaves it at or below 0.5.
		if (!_actor.isAlive || _actor.GetState().partHp < _partHp) {
			base.Start();
			Finish();
			return;
		}
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
		_ctx.processes.Get<ActorsResolver>().events.OnActorChangedHp += Handle_ActorChangedHp;
		base.Start();
	}

	protected override void Release() {
		_ctx.processes.Get<ActorsResolver>().events.OnActorChangedHp -= Handle_ActorChangedHp;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;

		base.Release();
	}
}
