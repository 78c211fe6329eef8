/*
 * Plays an actor's death as a sequence. It marks the actor dead, plays the death sound and the
 * full death animation, adds decay effects when the reference gives a positive diving time, and
 * raises OnActorDied only at the end. Heroes get a blink and a lasting outline. Monsters blink for
 * a quarter of the diving time, grouped in one accord with an ActorActionDeathMovingUnderground
 * that sinks them.
 */
using UnityEngine;

public class ActorActionDeath : ActorActionSequence
{
	private Actor _actor;

	public ActorActionDeath (ActorsResolver resolver, Actor actor) : base(resolver)
	{
		_actor = actor;
	}

	public override void Start ()
	{
		// If the actor is already dead, the action finishes at once, so a second death action adds
		// no steps and does not raise OnActorDied again.
		if (!_actor.isAlive)
		{
			Finish();
			return;
		}
		
		Actor.State actorConf = _actor.GetState();
		// isAlive is cleared before the sequence runs, so the other actions that check isAlive
		// stop while the death animation plays.
		actorConf.isAlive = false;
		
		//sound
		SoundManager.PlaySound(actorConf.reference.deathSoundId);
		
		//анимация смерти
		string anim = actorConf.reference.deathAnimation;
		float time = actorConf.reference.deathDivingTime;
		Add(new ActorActionPlayAnimationEntirely(resolver, (IActorHandler)_actor, anim, false));
		
		if (0 < time)
		{
			if (actorConf.originTeam == Team.HEROES)
			{
				AddHeroDeathActions(time);
			}
			else 
			{
				AddMonsterDeathActions(time);
			}

		}

		//применение OnActorDied
		Add(new ActionCall(() => {
		    LangUtils.InvokeEvent(_resolver.events.OnActorDied, _actor);
		    }));

		base.Start();
	}

	private void AddHeroDeathActions(float movigUndergroundTime)
	{
		ActorActionAccord accord = new ActorActionAccord(_resolver);
		ActorActionSequence highlightSeq = new ActorActionSequence(_resolver);
		{
			// Heroes use a fixed 0.5 s blink; the diving time only decides whether these steps are
			// added at all.
			float timeBlinking = 0.5f;

			highlightSeq.Add(new ActionCall(()=>{
				ActorFX actorFX = new ActorFX(DungeonUtils.LoadFXPrefab("b_decay_hero"));
				actorFX.Start(_actor.GetView().position);
		
				_actor.GetView().StartBlinkingWithColor(Color.white, timeBlinking, true);
			}));

			highlightSeq.Add(new ActorActionDelay(_resolver, timeBlinking));

			
		}

		
		highlightSeq.Add(new ActionCall(()=>{
			_actor.GetView().SetConstantHighlight(Color.white, OutlineState.OutlineType.BLINK);
		}));
		
		accord.Add(highlightSeq);
		
		Add (accord);
		
		Add(new ActionCall(()=>{
			_actor.GetView().SetConstantHighlight(Color.black, OutlineState.OutlineType.BLINK);
		}));
}
	
	private void AddMonsterDeathActions(float movigUndergroundTime)
	{
		
		
		ActorActionAccord accord = new ActorActionAccord(_resolver);
		ActorActionSequence highlightSeq = new ActorActionSequence(_resolver);
		{
			// For example, a diving time of 2 s gives a 0.5 s blink, while the sinking in the same
			// accord lasts the full 2 s.
			float timeBlinking = movigUndergroundTime / 4;
			
			highlightSeq.Add(new ActionCall(()=>{
				ActorFX actorFX = new ActorFX(DungeonUtils.LoadFXPrefab("b_decay"));
				actorFX.Start(_actor.GetView().position);
		
				_actor.GetView().StartBlinkingWithColor(new Color(-1,-1,-1), timeBlinking, true);
			}));
			
			highlightSeq.Add(new ActorActionDelay(_resolver, timeBlinking));
		}
		
	
		highlightSeq.Add(new ActionCall(()=>{
			_actor.GetView().SetConstantHighlight(Color.white, OutlineState.OutlineType.SIMPLE);
		}));
		accord.Add(highlightSeq);

		accord.Add(new ActorActionDeathMovingUnderground(resolver, _actor, movigUndergroundTime));
		
		Add (accord);
		
		Add(new ActionCall(()=>{
			_actor.GetView().SetConstantHighlight(Color.black, OutlineState.OutlineType.SIMPLE);
		}));
	}
	
	public override string ToString ()
	{
		return "Death";
	}
}
