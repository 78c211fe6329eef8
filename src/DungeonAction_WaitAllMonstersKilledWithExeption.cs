/*
 * Waits until the only monsters still alive are the excepted ones, given either as a list or as
 * one monster from a handler. On each kill it counts living monsters outside the exception list
 * and finishes at zero. The all-monsters-killed event also finishes it.
 */
using System;
using System.Collections.Generic;

public class DungeonAction_WaitAllMonstersKilledWithExeption : GameAction {
	DungeonContext _ctx;

	List<Actor> _monsters;
	List<Actor> _monstersExeptions;

	IActorHandler _monsterHandler;

	public DungeonAction_WaitAllMonstersKilledWithExeption(DungeonContext ctx, IActorHandler monsterHandler) {
		_ctx = ctx;
		_monsterHandler = monsterHandler;
	}

	public DungeonAction_WaitAllMonstersKilledWithExeption( DungeonContext ctx, List<Actor> monsters ) {
		_ctx = ctx;
		_monsters = monsters;
	}

	public override void Start() {
		base.Start();

		if (_monsters == null) {
			// The handler's actor is resolved only at this point, when the action starts.
			_monsters = new List<Actor>
			{ _monsterHandler.GetActor() };
		}
	
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
		resolver.events.OnAllMonstersKill += Finish;
		resolver.events.OnActorKilled += Handle_ActorKilled;

		IList<Actor> monstersAlive = resolver.allMonsters;
		if (monstersAlive.Count == 0) {
			Finish();
		} else {
			_monstersExeptions = new List<Actor>();
			// Excepted monsters that are already dead at start are left out.
			_monsters.ForEach( delegate(Actor m) {
				if (monstersAlive.Contains( m )) {
					_monstersExeptions.Add( m );
				}
			});
			// Exceptions are a subset of the living monsters, so equal counts mean every living
			// monster is excepted. For example, A and B are alive and both are excepted.
			if (_monstersExeptions.Count == monstersAlive.Count) {
				Finish();
			}
		}
	}

	protected override void Release() {
		// Handlers are detached only while the action is still in the Started state.
		if (actionState == ActionState.Started) {
			_ctx.processes.Get<ActorsResolver>().events.OnAllMonstersKill -= Finish;
			_ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
		}
		base.Release();
	}

	public void Handle_ActorKilled( Actor actor ) {
		IList<Actor> monstersAlive = _ctx.processes.Get<ActorsResolver>().allMonsters;
		Int32 monstCount = 0;
		foreach (var m in monstersAlive) {
			if (!_monstersExeptions.Contains( m )) {
				monstCount++;
			}
		}
		if (monstCount == 0) {
			Finish();
		}
		// The killed actor leaves the exception list only after the count is taken.
		_monstersExeptions.Remove( actor );
	}
}
