/// <summary>
/// Game action that finishes on the first injury or death of any actor on the given team, and can
/// also count injuries caused by abilities.
/// </summary>
public class DungeonAction_TeamWaitInjuring : GameAction {
	DungeonContext _ctx;

	Team _team;
	bool _checkAbilities;

	public DungeonAction_TeamWaitInjuring(DungeonContext ctx, Team team, bool checkAbilities) {
		_team = team;
		_ctx = ctx;
		_checkAbilities = checkAbilities;
	}

	void Handle_ActorInjured(Actor target, Actor actor) {
		// Compares each actor's current team, while the start check relies on the resolver's hero
		// or monster list.
		if (target.GetState().team == _team) {
			Finish();
		}
	}

	public void Handle_ActorInjuredByAbility(Actor target) {
		if (target.GetState().team == _team) {
			Finish();
		}
	}

	void Handle_ActorKilled(Actor target) {
		if (target.GetState().team == _team) {
			Finish();
		}
	}

	public override void Start() {
		// Only HEROES selects the hero list; any other team value is checked against the monsters.
		var actors = _team == Team.HEROES ?
			_ctx.processes.Get<ActorsResolver>().allHeroes :
			_ctx.processes.Get<ActorsResolver>().allMonsters;

		// With no actors on the team no event could match, so the action starts and finishes at
		// once.
		if (actors.Count == 0) {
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
