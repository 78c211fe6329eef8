/*
 * Runs a delegate on each actor whose origin team matches the given team, then finishes
 * immediately.
 */
using System;
using System.Collections.Generic;

public class DungeonAction_DoWithAllActors : GameAction {
	DungeonContext _ctx;

	Team _team;
	Action<Actor> _doDelegate;

	public DungeonAction_DoWithAllActors(
		DungeonContext ctx,
		Team team,
		Action<Actor> doDelegate
	) {
		_ctx = ctx;
		_team = team;
		_doDelegate = doDelegate;
	}

	public override void Start() {
		base.Start();

		var resolver = _ctx.processes.Get<ActorsResolver>();

		// Iterates a copy, so the delegate can add or remove actors without disturbing the loop.
		var actors = new List<Actor>(resolver.allActors);
		foreach (var a in actors) {
			if (a.GetState().originTeam == _team) {
				LangUtils.InvokeEvent(_doDelegate, a);
			}
		}
		
		Finish();
	}

}
