/// <summary>
/// Game action that waits for the handler's actor to be injured or killed, and can also count
/// injuries caused by abilities. The first matching event finishes it. Start makes the
/// subscriptions and Release mirrors them.
/// </summary>
public class DungeonAction_ActorWaitInjuring : GameAction {
	DungeonContext _ctx;

	Actor _actor;
	/// <summary>
	/// Decides both the ability subscription and its removal, so the two always stay paired.
	/// </summary>
	bool _checkAbilities;
	IActorHandler _actorHandler;

	public DungeonAction_ActorWaitInjuring(DungeonContext ctx, IActorHandler actorHandler, bool checkAbilities) {
		_actorHandler = actorHandler;
		_ctx = ctx;
		_checkAbilities = checkAbilities;
	}

	void Handle_ActorInjured(Actor target, Actor actor) {
		if (target == _actor) {
			Finish();
		}
	}

	public void Handle_ActorInjuredByAbility(Actor target) {
		if (target == _actor) {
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
		// A dead actor can no longer be injured, so the action starts and finishes at once without
		// subscribing to anything.
		if (!_actor.isAlive) {
			base.Start();
			Finish();
			return;
		}
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
		_ctx.processes.Get<ActorsResolver>().events.OnActorInjured += Handle_ActorInjured;
		if (_checkAbilities) {
			_ctx.processes.Get<ActorsResolver>().events.OnActorInjuredByAbility += Handle_ActorInjuredByAbility;
		}
		base.Start();
	}

	protected override void Release() {
		_ctx.processes.Get<ActorsResolver>().events.OnActorInjured -= Handle_ActorInjured;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		if (_checkAbilities) {
			_ctx.processes.Get<ActorsResolver>().events.OnActorInjuredByAbility -= Handle_ActorInjuredByAbility;
		}
		base.Release();
	}
}
