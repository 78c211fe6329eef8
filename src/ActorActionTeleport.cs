/*
 * Runs a teleport as a sequence. The actor is hidden with a sound, the teleport effect shows for 1
 * s, and the supplied position change is called. The actor is then shown with the sound again, and
 * a short second effect plays. A dead actor at either visibility step terminates the sequence.
 */
using UnityEngine;
using System;

public class ActorActionTeleport : ActorActionSequence
{
	private Actor		_actor;
	private Action 		_changePosition;
	
	public ActorActionTeleport(ActorsResolver resolver, Actor actor, Action changePosition) : base(resolver)
	{
		_changePosition = changePosition;
		_actor = actor;
	}

	/// <summary>
	/// Hiding marks the actor as invisible to aggro lists and, if it is alive, removes it as a
	/// target; the view also receives whether the actor is selected.
	/// </summary>
	private void SetVisibilityForActor(bool visibility)
	{
		if(visibility)
		{
			_actor.GetState().invisibleForAggroList = false;
		}
		else
		{
			_actor.GetState().invisibleForAggroList = true;
			if(_actor.isAlive)
			{
				_resolver.RemoveTarget(_actor);
			}
		}
		
		_actor.GetView().SetVisibility(visibility, _resolver.IsActorSelected(_actor));
	}
	
	public override void Start()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		cmds.Add(new ActionCall(() =>
		{
			if(_actor.isAlive)
			{
				this.SetVisibilityForActor(false);
				_resolver.ctx.app.soundManager.PlaySoundByID("RogueJump");
			}
			else
			{
				this.Terminate();
			}
		}));
		
		cmds.Add(new ActorActionTeleportEffect(_actor, _resolver, 1.0f));
		
		cmds.Add(new ActionCall(() =>
		{
			LangUtils.InvokeEvent(_changePosition);
		}));
		
		cmds.Add(new ActionCall(() =>
		{
			if(_actor.isAlive)
			{
				this.SetVisibilityForActor(true);
				_resolver.ctx.app.soundManager.PlaySoundByID("RogueJump");
			}
			else
			{
				this.Terminate();
			}
		}));
		
		cmds.Add(new ActorActionTeleportEffect(_actor, _resolver, 0.01f));
		
		base.Start();
	}
	
	protected override void Release()
	{
		// An action released while still started, for example when terminated between steps, shows
		// the actor again so it does not stay hidden.
		if(ActionState.Started == this.actionState)
		{
			SetVisibilityForActor(true);
		}
		
		base.Release();
	}
}
