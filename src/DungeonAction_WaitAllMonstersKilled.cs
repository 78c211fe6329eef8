/*
 * Waits for monsters to die. Without a list it waits until the resolver reports all monsters
 * killed. With a list it waits until each listed monster that was alive at start has been killed.
 */
using System;
using System.Collections.Generic;

public class DungeonAction_WaitAllMonstersKilled : GameAction {
	DungeonContext _ctx;

	List<Actor> _monsters;
	List<Actor> _monstersWait;

	public DungeonAction_WaitAllMonstersKilled(DungeonContext ctx) {
		_ctx = ctx;
	}

	public DungeonAction_WaitAllMonstersKilled(DungeonContext ctx, List<Actor> monsters) {
		_ctx = ctx;
		_monsters = monsters;
	}

	public override void Start() {
		base.Start();
		if (_monsters == null) {
			ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
			if (resolver.monstersAmount == 0) {
				Finish();
			}
			resolver.events.OnAllMonstersKill += Finish;
		} else {
			ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
			IList<Actor> monstersAlive = resolver.allMonsters;
			_monstersWait = new List<Actor>();
			// Monsters already dead at start are dropped, so only living ones are waited on.
			_monsters.ForEach(delegate (Actor m) {
				if (monstersAlive.Contains(m)) {
					_monstersWait.Add(m);
				}
			});
			if (_monstersWait.Count == 0) {
				Finish();
			}
			_ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
		}
	}

	protected override void Release() {
		// Both handlers are removed whichever constructor was used; removing one that was never
		// added changes nothing.
		_ctx.processes.Get<ActorsResolver>().events.OnAllMonstersKill -= Finish;
		_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		base.Release();
	}

	public void Handle_ActorKilled(Actor actor) {
		// Fires for every killed actor. For an unlisted one, Remove leaves the list unchanged.
		_monstersWait.Remove(actor);

		if (_monstersWait.Count == 0) {
			Finish();
		}
	}
}
