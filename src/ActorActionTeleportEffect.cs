/*
 * Spawns the configured teleport effect at a living actor's position, then waits the given delay
 * through the ActorActionDelay base.
 */
using UnityEngine;

public class ActorActionTeleportEffect : ActorActionDelay
{
	private Actor 	_actor;
	
	public ActorActionTeleportEffect(Actor actor, ActorsResolver resolver, float delay) : base(resolver, delay)
	{
		_actor = actor;
	}
	
	public override void Start()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		var fx = new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.teleportEffectName));
		fx.Start(_actor.GetView().position);
	
		base.Start();
	}
}
