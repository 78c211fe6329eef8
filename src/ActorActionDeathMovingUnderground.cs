/*
 * Sinks an actor's view straight down for a fixed duration. Each update lowers it by the
 * configured speed times Time.deltaTime, so a speed of 0.5 over 2 s lowers it by about 1 unit.
 */
using UnityEngine;

public class ActorActionDeathMovingUnderground : ActorActionDelay
{
	private Actor _actor;
	private float _speed;

	public ActorActionDeathMovingUnderground(ActorsResolver resolver, Actor actor, float duration) : base(resolver, duration)
	{
		_actor = actor;
	}

	public override void Start ()
	{
		_speed = _resolver.ctx.app.conf.combat.deathMovingUndergroundSpeed;

		base.Start ();
	}

	protected override void Handle_Update ()
	{
		Vector3 position = _actor.GetView().position;
		
		_actor.GetView().position = new Vector3(position.x, position.y - _speed * Time.deltaTime, position.z);
		
		base.Handle_Update ();
	}
	
}
