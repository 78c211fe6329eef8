/*
 * Switches an actor to the opposite team while active and restores it on release. Start refuses a
 * dead actor, one already off its original team, or one immune to the switch. Otherwise it saves
 * controllability and auto-attack settings and flips monsters to heroes or heroes to monsters. For
 * heroes it also removes control, sets a 0.1 s auto-attack with unlimited range, and clears input
 * selection. It then watches for the actor's death or new immunity, shows the global turn-to-evil
 * effect on the head dummy, and raises the turn event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActorSateliteTurnToEvil: ActorAction, IInfluence, IInfluenceSatelite {

	private bool _originIsConrollable;
	private float _originAutoAttackCooldown;
	private float _originAutoAttackDistance;
	private bool _isSwitched;
	private ActorFX _actorFx;

	public ActorSateliteTurnToEvil(): base(null) {
		// do nothing
	}

	#region IInfluenceSatelite
	public object parent { get; set; }
	private Actor _actor;
	public Actor actor {
		get {
			return _actor;
		}
		set {
			if (actionState < ActionState.Terminated) {
				_actor = value;
			}
		}
	}
	#endregion

	void Handle_ActorKilled(Actor actor) {
		if (_actor == actor) {
			Terminate();
		}
	}
	void Handle_Update() {
		// Gaining immunity mid-effect ends it, and release then restores the saved settings.
		if (!_actor.isAlive || _actor.GetState().immunity.forTurnToEvil) {
			Terminate();
		}
	}
	public override void Start() {
		base.Start();
		if (!_actor.isAlive) {
			Terminate();
			return;
		}
		if (_actor.GetState().team != _actor.GetState().originTeam || _actor.GetState().immunity.forTurnToEvil) {
			// можно стать злым только если ты добрый
			Terminate();
			return;
		}

		// Saved before any change so Release can restore them; underControl is cleared below but
		// is not among the saved values.
		_originIsConrollable = _actor.GetState().isControllable;
		_originAutoAttackCooldown = _actor.GetState().autoAttackCooldownSec;
		_originAutoAttackDistance = _actor.GetState().autoAttackDistance;
		_isSwitched = true;
		if (_actor.GetState().team == Team.MONSTERS) {
			// становимся хорошими
			_actor.GetState().team = Team.HEROES;
		}
		else if (_actor.GetState().team == Team.HEROES) {
			// становимся злыми
			_actor.GetState().team = Team.MONSTERS;
			_actor.GetState().isControllable = false;
			_actor.GetState().underControl = false;
			_actor.GetState().autoAttackCooldownSec = 0.1f;
			_actor.GetState().autoAttackDistance = float.PositiveInfinity;

			// становится злым -  снять выделение
			CombatInputResolver combatInputResolver = _resolver.ctx.processes.Get<CombatInputResolver>();
			if (_actor == combatInputResolver.selectedActor) {
				combatInputResolver.selectedActor = null;
			}
		}
		_resolver.events.OnActorKilled += Handle_ActorKilled;
		_resolver.events.OnUpdate += Handle_Update;

		// FX
		_actorFx = new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.turnToEvilEffectName));
		_actorFx.Start(_actor.GetView().dummies.headDummy.gameObject);

		LangUtils.InvokeEvent<Actor>(_resolver.events.OnActorTurnToEvil, _actor);
	}
	protected override void Release() {
		// The _isSwitched flag keeps a Start that bailed out on its checks from restoring
		// anything; the state of a dead actor is left as it is.
		if (_actor.isAlive && actionState == ActionState.Started && _isSwitched) {
			_actor.GetState().team = _actor.GetState().originTeam;
			_actor.GetState().isControllable = _originIsConrollable;
			_actor.GetState().autoAttackCooldownSec = _originAutoAttackCooldown;
			_actor.GetState().autoAttackDistance = _originAutoAttackDistance;

			LangUtils.InvokeEvent<Actor>(_resolver.events.OnActorTurnBack, _actor);
		}
		_resolver.events.OnActorKilled -= Handle_ActorKilled;
		_resolver.events.OnUpdate -= Handle_Update;
		if (_actorFx != null) {
			_actorFx.Terminate();
		}
		base.Release();
	}

	#region IInfluence
	public virtual IInfluence MakeTheSame() {
		ActorSateliteTurnToEvil copy = new ActorSateliteTurnToEvil();
		return copy;
	}
	/// <summary>
	/// Two instances match only when they share the same parent object.
	/// </summary>
	public virtual bool IsTheSame(IInfluence influence) {
		ActorSateliteTurnToEvil temp = influence as ActorSateliteTurnToEvil;
		if (temp !=null) {
			return parent == temp.parent;
		}
		return false;
	}
	#endregion


	#region IInfluence implementation
	public bool IsStackable {
		get {
			return false; // `false` result use to re-adding at leveling up
		}
	}
	public void Stack() {
		// do nothing
	}
	#endregion
}
