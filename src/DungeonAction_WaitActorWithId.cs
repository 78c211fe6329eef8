/*
 * Hands the caller the actor whose reference id matches, either one already present or the first
 * matching one to start later, then finishes.
 */
using System;
using System.Linq;

public class DungeonAction_WaitActorWithId : GameAction {
	string _actorId;
	DungeonContext _ctx;
	Action<Actor> _result;

	public DungeonAction_WaitActorWithId( DungeonContext ctx, string actorId, Action<Actor> result ) {
		_ctx = ctx;
		_actorId = actorId;
		_result = result;
	}
	
	void Handle_ActorStarted(Actor actor) {
		if (actor.GetState().reference.id == _actorId) {
			// The callback runs before Finish, so the caller already holds the actor when the
			// action ends.
			LangUtils.InvokeEvent(_result, actor);
			Finish();
		}
	}

	public override void Start() {
		base.Start();
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();

		Actor alreadyResolved = resolver.allActors.FirstOrDefault(a => a.GetState().reference.id == _actorId);
		if (alreadyResolved != null) {				
			LangUtils.InvokeEvent(_result, alreadyResolved);
			Finish();
		} else {
			resolver.events.OnActorStarted += Handle_ActorStarted;
		}
	}

	protected override void Release() {
		// Runs even when the actor was found at start; removing a handler that was never added
		// changes nothing.
		_ctx.processes.Get<ActorsResolver>().events.OnActorStarted -= Handle_ActorStarted;
		base.Release();
	}
}
