/*
 * Keeps per-actor registries of abilities, running influence satellites, queued attack profiles
 * and pending area effects, and resolves ability use during combat. Abilities enter through
 * AddAbility and are started from UI button events, from auto-cast checks or by refId.
 * ApplyAbility pushes an ability's attack profiles, starts its satellites and emits its action.
 * Satellites and attack profiles are matched with IsTheSame, so a repeat either stacks onto the
 * existing entry or replaces it. Area effects with no resolvable center wait per actor until that
 * actor's next attack starts. Start subscribes to that event, and Release terminates everything
 * still running before unsubscribing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityResolver : ActorAction, IAbilityResolver
{
	/// <summary>
	/// Abilities driven by the UI, the update loop and auto-cast, keyed by owning actor.
	/// </summary>
	private Dictionary<Actor, List<ActorAbilityProfile>> _abilities;

	/// <summary>
	/// Abilities reached only by refId through ApplyCustomAbility; they are not ticked by
	/// Handle_Update.
	/// </summary>
	private Dictionary<Actor, List<ActorAbilityProfile>> _abilitiesForCustomBehaviour;

	/// <summary>
	/// Running satellites per actor; timed ones remove themselves through
	/// Handle_ActorSateliteFinish when they finish or are terminated.
	/// </summary>
	private Dictionary<Actor, List<IInfluenceSatelite>> _actorSatelites;

	/// <summary>
	/// Satellites started with passive set (for example passive damage over time).
	/// RemoveActorsInfluences leaves these alone; RemoveActor clears them.
	/// </summary>
	private Dictionary<Actor, List<IInfluenceSatelite>> _actorPassiveSatelites;

	/// <summary>
	/// Area actions that had no center when emitted, waiting for the owner's next attack start.
	/// </summary>
	private Dictionary<Actor, List<ActionWait<AOEStartParams>>> _actionsAOE;

	/// <summary>
	/// Every action started through StartAction, so Release can terminate the ones still running.
	/// </summary>
	private List<GameAction> _actionsStarted;

	/// <summary>
	/// Per-actor attack profile queue. The front entry (index 0) is the one peeked and consumed by
	/// PopAttackProfile.
	/// </summary>
	private Dictionary<Actor, List<AbilityProfile<AbilityAttackProfile>>> _attackProfiles;

	public AbilityResolver(ActorsResolver resolver)
		: base(resolver)
	{
		_abilities = new Dictionary<Actor, List<ActorAbilityProfile>>();
		_abilitiesForCustomBehaviour = new Dictionary<Actor, List<ActorAbilityProfile>>();
		_actorSatelites = new Dictionary<Actor, List<IInfluenceSatelite>>();
		_actorPassiveSatelites = new Dictionary<Actor, List<IInfluenceSatelite>>();
		_actionsAOE = new Dictionary<Actor, List<ActionWait<AOEStartParams>>>();
		_actionsStarted = new List<GameAction>();
		_attackProfiles = new Dictionary<Actor, List<AbilityProfile<AbilityAttackProfile>>>();
	}

	public ActorAbilityProfile AbilityByUI(Actor actor, AbilityButton ui)
	{
		// The indexer throws if the actor has no registered abilities. Find returns null when no
		// ability is bound to this button.
		return _abilities[actor].Find((ActorAbilityProfile a) => a.uiButton == ui);
	}

	public ActorAbilityProfile AbilityByRefId(Actor actor, string refId)
	{
		return _abilities[actor].Find((ActorAbilityProfile a) => a.reference.id == refId);
	}

	public ActorAbilityProfile CustomAbilityByRefId(Actor actor, string refId)
	{
		return _abilitiesForCustomBehaviour[actor].Find((ActorAbilityProfile a) => a.reference.id == refId);
	}

	public void AddAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior)
	{
		// The button's events go to CombatInputResolver rather than to this class, so input
		// handling stays there.
		if (null != ability.uiButton)
		{
			CombatInputResolver combatInputResolver = _resolver.ctx.processes.Get<CombatInputResolver>();
			AbilityButton uiButton = ability.uiButton;
			uiButton.OnAbilityBtnReleased += combatInputResolver.Handle_AbilityBtnReleased;
			AbilityButton uiButton2 = ability.uiButton;
			uiButton2.OnAbilityBtnDragStarted += combatInputResolver.Handle_AbilityBtnDragStarted;
			AbilityButton uiButton3 = ability.uiButton;
			uiButton3.OnAbilityBtnDrop += combatInputResolver.Handle_AbilityBtnDrop;
		}
		if (forCustomBehavior)
		{
			// Creates the actor's list if missing, so the Add below always has a list to append
			// to.
			GenericHelper.ExpandDictionary(actor, _abilitiesForCustomBehaviour);
			_abilitiesForCustomBehaviour[actor].Add(ability);
		}
		else
		{
			GenericHelper.ExpandDictionary(actor, _abilities);
			_abilities[actor].Add(ability);
		}
	}

	public void IconsVisible(Actor actor, bool flag)
	{
		// Only does anything when the actor's view allows icons. Abilities without a button are
		// skipped.
		if (_abilities.ContainsKey(actor) && actor.GetView().iconsEnabled)
		{
			_abilities[actor].ForEach(delegate(ActorAbilityProfile a)
			{
				if (null != a.uiButton)
				{
					a.uiButton.visible = flag;
				}
			});
		}
	}

	public void ApplyAbility(ActorAbilityProfile ability, Actor actor)
	{
		ApplyAbility(ability, actor, 0);
	}

	/// <summary>
	/// Does nothing for a dead actor. All satellites are started before CommitModifications runs,
	/// so their config changes are committed together, and only then is the action emitted.
	/// </summary>
	public void ApplyAbility(ActorAbilityProfile ability, Actor actor, int callNumber)
	{
		if (actor.isAlive)
		{
			if (ability.attackProfiles != null)
			{
				PushAttackProfiles(ability.attackProfiles, actor);
			}
			if (ability.actorSatelites != null)
			{
				ability.actorSatelites.ForEach(delegate(IInfluenceSatelite s)
				{
					StartSateliteForActor(actor, s);
				});
				actor.GetState().confMgr.CommitModifications();
			}
			ability.EmmitAction(_resolver, actor, callNumber);
		}
	}

	public void ApplyAbility(ActorAbilityProfile ability)
	{
		// Emits with no owning actor and a fixed call number of 1, and skips the profile and
		// satellite steps.
		ability.EmmitAction(_resolver, null, 1);
	}

	/// <summary>
	/// Drops queued attack profiles and pending area effects, then terminates active satellites.
	/// Passive satellites are kept. The list is copied first because termination removes entries
	/// from the live list.
	/// </summary>
	public void RemoveActorsInfluences(Actor actor)
	{
		_attackProfiles.Remove(actor);
		_actionsAOE.Remove(actor);
		if (_actorSatelites.ContainsKey(actor))
		{
			List<IInfluenceSatelite> list = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			list.ForEach(delegate(IInfluenceSatelite s)
			{
				(s as ActorAction).Terminate();
			});
			_actorSatelites.Remove(actor);
		}
	}

	public void RemoveAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior)
	{
		// Destroy runs even if the ability is not in the chosen registry.
		ability.Destroy();
		if (!forCustomBehavior && _abilities.ContainsKey(actor))
		{
			_abilities[actor].Remove(ability);
		}
		if (forCustomBehavior && _abilitiesForCustomBehaviour.ContainsKey(actor))
		{
			_abilitiesForCustomBehaviour[actor].Remove(ability);
		}
	}

	public void RemoveActor(Actor actor)
	{
		// Icons are hidden first because IconsVisible needs the actor's entry in _abilities, which
		// is removed just below.
		IconsVisible(actor, false);
		if (_abilities.ContainsKey(actor))
		{
			_abilities[actor].ForEach(delegate(ActorAbilityProfile a)
			{
				a.Destroy();
			});
			_abilities.Remove(actor);
		}
		if (_abilitiesForCustomBehaviour.ContainsKey(actor))
		{
			_abilitiesForCustomBehaviour[actor].ForEach(delegate(ActorAbilityProfile a)
			{
				a.Destroy();
			});
			_abilitiesForCustomBehaviour.Remove(actor);
		}
		List<IInfluenceSatelite> value;
		if (_actorPassiveSatelites.TryGetValue(actor, out value))
		{
			List<IInfluenceSatelite> list = new List<IInfluenceSatelite>(value);
			list.ForEach(delegate(IInfluenceSatelite s)
			{
				(s as ActorAction).Terminate();
			});
			_actorPassiveSatelites.Remove(actor);
		}
		RemoveActorsInfluences(actor);
	}

	public void SkipFirstCast(Actor actor)
	{
		// Abilities without skipFirstCast are reset and treated as if their cooldown just ended
		// (button enabled, auto-cast tried). Abilities with skipFirstCast start on a full cooldown
		// instead.
		if (_abilities.ContainsKey(actor))
		{
			_abilities[actor].ForEach(delegate(ActorAbilityProfile a)
			{
				if (!a.skipFirstCast)
				{
					a.ResetCoolDown();
					Handle_AbilityCoolDownFinished(actor, a);
				}
				else
				{
					a.ApplyCoolDown(_resolver, actor);
				}
			});
		}
	}

	private void StartSatelites(IList<Actor> targets, List<IInfluenceSatelite> satelites)
	{
		foreach (Actor target2 in targets)
		{
			// Each delegate gets its own per-iteration copy of the actor.
			Actor target = target2;
			satelites.ForEach(delegate(IInfluenceSatelite s)
			{
				StartSateliteForActor(target, s);
			});
		}
	}

	public void StartSateliteForActor(Actor actor, IInfluenceSatelite satelite)
	{
		StartSateliteForActor(actor, satelite, false);
	}

	public void StartSateliteForActor(Actor actor, IInfluenceSatelite satelite, bool passive)
	{
		// Sets actor on the template before the duplicate search, so the template and the stored
		// entry refer to the same actor.
		satelite.actor = actor;
		Dictionary<Actor, List<IInfluenceSatelite>> influences = (passive ? _actorPassiveSatelites : _actorSatelites);
		// With expand true the actor's list is created if missing, so the Add further down is safe
		// for a first satellite.
		IInfluenceSatelite influenceSatelite = FindTheSame(actor, satelite, influences, true);
		// A stackable match gets Stack() and the method returns. A non-stackable match is taken
		// out of the list, terminated and replaced by a fresh copy. Its finish handler may try to
		// remove it again, and List.Remove just returns false then.
		TryStack(actor, influenceSatelite, influences);
		if (influenceSatelite != null && !influenceSatelite.IsStackable)
		{
			(influenceSatelite as ActorAction).Terminate();
		}
		if (influenceSatelite != null && influenceSatelite.IsStackable)
		{
			return;
		}
		// The stored satellite is always a copy made by MakeTheSame, so the template from the
		// ability profile is never started itself.
		IInfluenceSatelite influenceSatelite2 = satelite.MakeTheSame() as IInfluenceSatelite;
		ActorAction actorAction = influenceSatelite2 as ActorAction;
		influenceSatelite2.actor = actor;
		influences[actor].Add(influenceSatelite2);
		actorAction.resolver = _resolver;
		actorAction.OnFinish += Handle_ActorSateliteFinish;
		actorAction.OnTerminate += Handle_ActorSateliteFinish;
		actorAction.Start();
	}

	private void PushAttackProfiles(List<AbilityProfile<AbilityAttackProfile>> abProfiles, Actor actor)
	{
		for (int i = 0; i < abProfiles.Count; i++)
		{
			// Profiles that have an approach profile are inserted at the front, so
			// PopAttackProfile sees them before plain attack profiles.
			PushProfile(abProfiles[i], _attackProfiles, actor, null != abProfiles[i].profile.approachProfile);
		}
	}

	public AbilityAttackProfile PopAttackProfile(Actor actor, bool forHit, bool movingIsAvailable)
	{
		// Peeks the front profile without consuming it.
		AbilityAttackProfile abilityAttackProfile = LastProfile(_attackProfiles, actor);
		if (abilityAttackProfile == null)
		{
			return null;
		}
		if (forHit)
		{
			// A hit consumes the front entry (it stays queued while Spend returns false), unless
			// it needs an approach and the caller cannot move. In that case null is returned and
			// the entry is kept.
			return (!movingIsAvailable && abilityAttackProfile.approachProfile != null) ? null : PopProfile(_attackProfiles, actor);
		}
		// A non-hit query only reports an approach profile and never consumes it.
		if (abilityAttackProfile.approachProfile != null)
		{
			return abilityAttackProfile;
		}
		return null;
	}

	public void AddAOE(Actor owner, ActionWait<AOEStartParams> aoe)
	{
		if (!_actionsAOE.ContainsKey(owner))
		{
			_actionsAOE[owner] = new List<ActionWait<AOEStartParams>>();
		}
		_actionsAOE[owner].Add(aoe);
	}

	private ActorAbilityProfile PrepareAbility(Actor actor, AbilityButton ui)
	{
		// AbilityByUI needs the actor to be in _abilities. positionActual is cleared so a stale
		// drop position is not reused.
		if (actor != null)
		{
			ActorAbilityProfile actorAbilityProfile = AbilityByUI(actor, ui);
			actorAbilityProfile.positionActual = false;
			return actorAbilityProfile;
		}
		return null;
	}

	public void StartAbility(Actor actor, ActorAbilityProfile abilityProfile)
	{
		// Cooldown and button deactivation happen only when the autopilot accepts the ability.
		if (actor.GetAutopilot().StartAbility(abilityProfile))
		{
			abilityProfile.ApplyCoolDown(_resolver, actor);
			if (null != abilityProfile.uiButton)
			{
				abilityProfile.uiButton.buttonActive = false;
			}
		}
	}

	private void StartAbility(AbilityButton ui, Vector3 position)
	{
		Actor actor = _resolver.ActorById(ui.id);
		ActorAbilityProfile actorAbilityProfile = PrepareAbility(actor, ui);
		// Listeners are notified before the drop position is stored on the profile.
		LangUtils.InvokeEvent(_resolver.events.OnAbilityDrop, actor, actorAbilityProfile, position);
		actorAbilityProfile.position = position;
		actorAbilityProfile.positionActual = true;
		StartAbility(actor, actorAbilityProfile);
	}

	private void StartAbility(AbilityButton ui)
	{
		Actor actor = _resolver.ActorById(ui.id);
		ActorAbilityProfile actorAbilityProfile = PrepareAbility(actor, ui);
		LangUtils.InvokeEvent(_resolver.events.OnAbilityReleased, actor, actorAbilityProfile);
		// A plain release has no target position, so positionActual stays false.
		actorAbilityProfile.positionActual = false;
		StartAbility(actor, actorAbilityProfile);
	}

	public void TryChangeAttakerHp(Actor actor, Actor target, float realDeltaHp, float deltaHpFirstType, float deltaHpSecondType, ActorHitProfile profile)
	{
		if (!actor.isAlive)
		{
			return;
		}
		ActorHitOneHandProfile currentOneHandProfile = profile.currentOneHandProfile;
		Actor.State state = actor.GetState();
		Actor.State state2 = target.GetState();
		// HP before any change here. It decides below whether the attacker was injured, so healing
		// from vampirism and damage from reflection are compared as a net result.
		float hp = state.hp;
		if (realDeltaHp > 0f && 0f < state.conf.vampirism)
		{
			// Vampirism is a percentage of real damage dealt: 40 damage with vampirism 25 heals
			// Mathf.RoundToInt(40 * 25 / 100) = 10.
			_resolver.ChangeHp(actor, Mathf.RoundToInt(realDeltaHp * state.conf.vampirism / 100f), false, true);
		}
		float reflectedDeltaHp = 0f;
		if (realDeltaHp > 0f && 0f < state2.conf.damageReflection)
		{
			// Each damage type's share is scaled by the target's reflection percentage with its
			// sign flipped, then run through the attacker's defence for that damage type.
			reflectedDeltaHp -= _resolver.GetDeltaHpAccordingDefence(deltaHpFirstType * state2.conf.damageReflection / -100f, _resolver.GetDefence(state, currentOneHandProfile.mainDamageType));
			reflectedDeltaHp -= _resolver.GetDeltaHpAccordingDefence(deltaHpSecondType * state2.conf.damageReflection / -100f, _resolver.GetDefence(state, currentOneHandProfile.secondDamageType));
		}
		if (0f < state2.conf.thorns)
		{
			// Thorns add a flat amount on every call, even when no damage was dealt: thorns 5 with
			// no reflection gives reflectedDeltaHp = -5, so ChangeHp(actor, -5).
			reflectedDeltaHp -= state2.conf.thorns;
		}
		if (reflectedDeltaHp < 0f)
		{
			_resolver.ChangeHp(actor, Mathf.RoundToInt(reflectedDeltaHp), false, true);
		}
		// A death event takes priority. Otherwise the injured event fires only if HP ended lower
		// than at the start of this method.
		if (actor.GetState().hp <= 0f)
		{
			LangUtils.InvokeEvent(_resolver.events.OnActorKilled, actor);
		}
		else if (hp > actor.GetState().hp)
		{
			LangUtils.InvokeEvent(_resolver.events.OnActorInjuredByAbility, actor);
		}
	}

	public void TryShake(ActorHitProfile profile)
	{
		Shake(profile.currentOneHandProfile.shake);
	}

	public void Shake(ActorShakeProfile shake)
	{
		if (shake != null)
		{
			CamShaker.ShakeIfExist(shake.magnitude, shake.duration);
		}
	}

	public void CheckChangedTarget(Actor actor, ActorApproachProfile approachProfile)
	{
		// Without a change-target profile there is nothing to do.
		if (approachProfile == null || approachProfile.changeTargetProfile == null)
		{
			return;
		}
		if (!approachProfile.changeTargetProfile.lock_)
		{
			// An unlocked target is released from the ability-attack target slot.
			_resolver.statistics.SetTargetForAbilityAttack(null, actor);
		}
		if (approachProfile.changeTargetProfile.resetAggroListThen)
		{
			_resolver.statistics.RemoveAttackers(actor);
		}
	}

	public void TryChangeTarget(Actor actor, ActorApproachProfile approachProfile)
	{
		if (approachProfile == null || approachProfile.changeTargetProfile == null)
		{
			return;
		}
		if (approachProfile.changeTargetProfile.resetAggroList)
		{
			_resolver.statistics.RemoveAttackers(actor);
		}
		Actor target = null;
		// RANDOM excludes the current target; if that leaves nobody, the target is unchanged.
		if (approachProfile.changeTargetProfile.type == ActorChangeTargetProfile.Type.RANDOM)
		{
			List<Actor> list = new List<Actor>(_resolver.Targets(actor));
			if (actor.GetState().target != null)
			{
				list.Remove(actor.GetState().target);
			}
			if (0 < list.Count)
			{
				target = RandomUtils.GetElement(list);
			}
		}
		else if (approachProfile.changeTargetProfile.type == ActorChangeTargetProfile.Type.FURTHEST)
		{
			// FURTHEST also excludes the current target and scans linearly. On equal distances the
			// earlier candidate is kept: distances 3, 7, 7 pick the second.
			List<Actor> candidates = new List<Actor>(_resolver.Targets(actor));
			if (actor.GetState().target != null)
			{
				candidates.Remove(actor.GetState().target);
			}
			if (0 < candidates.Count)
			{
				target = candidates[0];
				float maxDistance = _resolver.Distance(actor, target);
				for (int i = 1; i < candidates.Count; i++)
				{
					float distance = _resolver.Distance(actor, candidates[i]);
					if (distance > maxDistance)
					{
						maxDistance = distance;
						target = candidates[i];
					}
				}
			}
		}
		else
		{
			// Any other type takes the aggro list's choice.
			target = _resolver.CheckAggroList(actor);
		}
		// A null result leaves both the statistics and the actor's target untouched.
		if (target != null)
		{
			_resolver.statistics.SetTargetForAbilityAttack(target, actor);
			actor.GetState().target = target;
		}
	}

	public void TryAddSatelite(Actor target, List<IInfluenceSatelite> satelites)
	{
		TryAddSatelite(target, satelites, false);
	}

	public void TryAddSatelite(Actor target, List<IInfluenceSatelite> satelites, bool passive)
	{
		// Actors still moving into the visible area receive no satellites.
		if (satelites != null && !target.GetState().movingToVisibleArea)
		{
			satelites.ForEach(delegate(IInfluenceSatelite s)
			{
				StartSateliteForActor(target, s, passive);
			});
		}
	}

	public void Dot(Actor actor, Actor target, ActorDotProfile dot, bool passive)
	{
		// Passive DoTs are permanent satellites in the passive registry, with no duration and no
		// check for movingToVisibleArea.
		if (passive)
		{
			if (dot != null)
			{
				PermanentActionSatelite permanentActionSatelite = new PermanentActionSatelite();
				permanentActionSatelite.period = dot.period;
				permanentActionSatelite.doDelegate = new PermanentActionDot(actor, dot);
				StartSateliteForActor(target, permanentActionSatelite, true);
				if (dot.effect != null)
				{
					EffectSatelite satelite = new EffectSatelite(DungeonUtils.LoadFXPrefab(dot.effect.prefabName), dot.effect.dummy);
					StartSateliteForActor(target, satelite, true);
				}
			}
		}
		else
		{
			Actor.State state = target.GetState();
			if (dot != null && !state.movingToVisibleArea)
			{
				PermanentActionSatelite permanentActionSatelite2 = new PermanentActionSatelite();
				permanentActionSatelite2.period = dot.period;
				permanentActionSatelite2.doDelegate = new PermanentActionDot(actor, dot);
				// Active DoTs are wrapped in ActorTimeSatelite with dot.duration, so they expire
				// and leave the active registry.
				StartSateliteForActor(target, new ActorTimeSatelite(permanentActionSatelite2, dot.duration));
				if (dot.effect != null)
				{
					EffectSatelite satelite2 = new EffectSatelite(DungeonUtils.LoadFXPrefab(dot.effect.prefabName), dot.effect.dummy);
					StartSateliteForActor(target, new ActorTimeSatelite(satelite2, dot.duration));
				}
			}
		}
	}

	public void TurnToEvil(Actor target, ActorTurnToEvilProfile turnToEvil)
	{
		Actor.State state = target.GetState();
		// An actor whose team already differs from its origin team is not converted again.
		if (state.team != state.originTeam)
		{
			return;
		}
		if (turnToEvil != null && !state.movingToVisibleArea && RandomUtils.RaffleOff(turnToEvil.rate))
		{
			// Immunity, or a hero when fewer than two heroes remain, shows IMMUNE instead of
			// converting.
			if (state.immunity.forTurnToEvil || (state.team == Team.HEROES && 2 > _resolver.allHeroes.Count))
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				StartSateliteForActor(target, new ActorTimeSatelite(new ActorSateliteTurnToEvil(), turnToEvil.duration));
			}
		}
	}

	public void TurnToBack(Actor target)
	{
		// Ends every timed turn-to-evil satellite on the target, from any parent ability.
		RemoveAllTimeSatelites<ActorSateliteTurnToEvil>(target, null);
	}

	public void KnockBack(Vector2 center, Actor actor, Actor target, ActorKnockBackProfile knockBack)
	{
		if (knockBack != null && !target.GetState().movingToVisibleArea && RandomUtils.RaffleOff(knockBack.rate))
		{
			// ignoreImmune equal to 1 bypasses knock-back immunity.
			if (knockBack.ignoreImmune != 1 && target.GetState().immunity.forKnockBack)
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
				return;
			}
			Vector2 direction = target.GetState().obstacle.position - center;
			// When the target sits almost on the center (squared length under 0.001), the
			// direction comes from the attacker to the target instead.
			if (direction.sqrMagnitude < 0.001 && actor != null)
			{
				direction = target.GetState().obstacle.position - actor.GetState().obstacle.position;
			}
			StartSateliteForActor(target, new ActorSateliteKnockBack(direction, knockBack));
		}
	}

	public void Stun(Actor target, ActorStunProfile stunProfile)
	{
		bool stunApplies = stunProfile != null && RandomUtils.RaffleOff(stunProfile.rate) && !target.GetState().movingToVisibleArea;
		if (stunApplies)
		{
			// Immunity is checked only for STUN and FEAR. Other stun types always reach the
			// autopilot.
			if ((stunProfile.type == ActorStunProfile.Type.STUN && target.GetState().immunity.forStun) || (stunProfile.type == ActorStunProfile.Type.FEAR && target.GetState().immunity.forFear))
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				target.GetAutopilot().Stun(stunProfile);
			}
		}
	}

	public void Taunt(Actor actor, Actor target)
	{
		// The taunt attacker is recorded even when the target is immune or not eligible to react.
		_resolver.AddTauntAttacker(target, actor);
		Actor.State state = target.GetState();
		// Only AI-driven, non-healer actors that are not under resolver control and not entering
		// the visible area switch their attack.
		if (!state.underResolverControl && !state.isControllable && !state.healer && !state.movingToVisibleArea)
		{
			if (state.immunity.forTaunt)
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				target.GetAutopilot().Attack(_resolver.CheckAggroList(target));
			}
		}
	}

	public void Handle_Update()
	{
		foreach (KeyValuePair<Actor, List<ActorAbilityProfile>> ability in _abilities)
		{
			// Abilities of actors whose autopilot is unavailable are not ticked, so their
			// cooldowns do not advance here.
			if (!ability.Key.GetState().autopilotAvailable)
			{
				continue;
			}
			ability.Value.ForEach(delegate(ActorAbilityProfile a)
			{
				// When Update returns true, the cooldown-finished handling runs, which may
				// auto-cast right away.
				if (a.Update(_resolver))
				{
					Handle_AbilityCoolDownFinished(ability.Key, a);
				}
			});
		}
	}

	private void Handle_AttackStarted(Actor actor, Actor target)
	{
		// Launches the attacker's pending area effects centered on the target's position and
		// facing the attacker's forward direction.
		ApplyAction(actor, new AOEStartParams(target.GetView().position, actor.GetView().forward2D), _actionsAOE);
	}

	private void Handle_ActionFinish(GameAction action)
	{
		action.OnFinish -= Handle_ActionFinish;
		action.OnTerminate -= Handle_ActionFinish;
		_actionsStarted.Remove(action);
	}

	private void Handle_ActorSateliteFinish(GameAction action)
	{
		action.OnFinish -= Handle_ActorSateliteFinish;
		action.OnTerminate -= Handle_ActorSateliteFinish;
		ActorTimeSatelite actorTimeSatelite = action as ActorTimeSatelite;
		List<IInfluenceSatelite> value;
		// Only ActorTimeSatelite instances are removed here. The actor's entry is searched in both
		// registries.
		if (actorTimeSatelite != null && _actorSatelites.TryGetValue(actorTimeSatelite.actor, out value))
		{
			value.Remove(actorTimeSatelite);
		}
		if (actorTimeSatelite != null && _actorPassiveSatelites.TryGetValue(actorTimeSatelite.actor, out value))
		{
			value.Remove(actorTimeSatelite);
		}
	}

	public void ChangeCooldownCastAbilities(Actor actor, float cooldownReduction)
	{
		List<ActorAbilityProfile> value;
		if (_abilities.TryGetValue(actor, out value))
		{
			foreach (ActorAbilityProfile item in value)
			{
				// Sets cooldown to the base cooldown minus the reduction, with a floor of 2
				// seconds: 10 - 3 = 7, while 4 - 3 becomes 2.
				item.cooldownSec = Mathf.Max(item.reference.cooldown - cooldownReduction, 2f);
			}
		}
	}

	public bool TryAutoCastAbilities(Actor actor)
	{
		// Actors from the heroes team never auto-cast here.
		if (actor.GetState().originTeam == Team.HEROES)
		{
			return false;
		}
		List<ActorAbilityProfile> value;
		if (_abilities.TryGetValue(actor, out value))
		{
			// Stops at the first ability the autopilot accepts, so list order is priority order.
			foreach (ActorAbilityProfile item in value)
			{
				if (TryAutoCastAbility(actor, item))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool TryAutoCastAbility(Actor actor, ActorAbilityProfile ability)
	{
		// partHp must be at or below hpPart: with hpPart 0.5 the ability waits until partHp is 0.5
		// or lower.
		if (!actor.GetState().isControllable && ability.autoCast && ability.available && actor.GetState().partHp <= ability.hpPart)
		{
			if (actor.GetState().autopilotAvailable)
			{
				if (actor.GetAutopilot().StartAbility(ability))
				{
					ability.ApplyCoolDown(_resolver, actor);
					return true;
				}
				// A rejected or impossible cast gets a small cooldown before the next attempt.
				ability.ApplySmallCoolDown();
			}
			else
			{
				ability.ApplySmallCoolDown();
			}
		}
		return false;
	}

	private void Handle_AbilityCoolDownFinished(Actor actor, ActorAbilityProfile ability)
	{
		if (null != ability.uiButton)
		{
			ability.uiButton.buttonActive = true;
		}
		bool flag = true;
		if (flag)
		{
			if (ability.attackProfiles != null)
			{
				// Pending attack profiles from this ability are removed for every actor, and
				// queued area effects only for this actor, matched by parent.
				RemoveAbilityProfiles(_attackProfiles, ability);
			}
			if (_actionsAOE.ContainsKey(actor))
			{
				_actionsAOE[actor].RemoveAll((ActionWait<AOEStartParams> a) => a.parent == ability);
			}
		}
		TryAutoCastAbility(actor, ability);
	}

	public void Handle_AbilityBtnReleased(AbilityButton ui)
	{
		StartAbility(ui);
	}

	public void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position)
	{
		StartAbility(ui, position);
	}

	public void Handle_AbilityBtnDragStarted(AbilityButton ui)
	{
		// Sets up the drag marker only for abilities that have a drag profile.
		ActorAbilityProfile actorAbilityProfile = AbilityByUI(_resolver.ActorById(ui.id), ui);
		if (actorAbilityProfile != null && actorAbilityProfile.dragProfile != null)
		{
			ui.SetMarkerParameters(actorAbilityProfile.dragProfile.dragPrefab, actorAbilityProfile.dragProfile.radius);
		}
	}

	public bool ApplyCustomAbility(Actor actor, string refId)
	{
		// Custom abilities start through the autopilot with no cooldown or button handling.
		if (actor.isAlive && actor.GetState().autopilotAvailable)
		{
			ActorAbilityProfile actorAbilityProfile = CustomAbilityByRefId(actor, refId);
			if (actorAbilityProfile != null)
			{
				return actor.GetAutopilot().StartAbility(actorAbilityProfile);
			}
		}
		return false;
	}

	private T FindTheSame<T>(Actor actor, T influence, Dictionary<Actor, List<T>> influences, bool expand) where T : IInfluence
	{
		// With expand false a missing actor gives default(T) instead of creating an entry.
		if (expand)
		{
			GenericHelper.ExpandDictionary(actor, influences);
		}
		else if (!influences.ContainsKey(actor))
		{
			return default(T);
		}
		return influences[actor].Find((T a) => a.IsTheSame(influence));
	}

	private void TryStack<T>(Actor actor, T influence, Dictionary<Actor, List<T>> influences) where T : IInfluence
	{
		if (influence != null)
		{
			// Stackable matches are stacked in place. Non-stackable ones are removed so the caller
			// can add a replacement.
			if (influence.IsStackable)
			{
				influence.Stack();
			}
			else
			{
				influences[actor].Remove(influence);
			}
		}
	}

	private void ApplyAction<T>(Actor actor, T param, Dictionary<Actor, List<ActionWait<T>>> actions)
	{
		if (actions.ContainsKey(actor))
		{
			// The entry is removed before the sequence starts, so queued effects run once and new
			// ones queue for the next attack.
			List<ActionWait<T>> list = actions[actor];
			actions.Remove(actor);
			StartAction(new ActionWaitSequence<T>(_resolver, list), param);
		}
	}

	public void StartAction(GameAction action)
	{
		// Both finish and terminate unregister the action from _actionsStarted.
		action.OnFinish += Handle_ActionFinish;
		action.OnTerminate += Handle_ActionFinish;
		action.Start();
		_actionsStarted.Add(action);
	}

	public void StartAction<T>(ActionWait<T> action, T param)
	{
		action.OnFinish += Handle_ActionFinish;
		action.OnTerminate += Handle_ActionFinish;
		action.Start(param);
		_actionsStarted.Add(action);
	}

	private T PopProfile<T>(Dictionary<Actor, List<AbilityProfile<T>>> profiles, Actor actor) where T : class
	{
		AbilityProfile<T> abilityProfile = null;
		if (profiles.ContainsKey(actor) && profiles[actor].Count != 0)
		{
			abilityProfile = profiles[actor][0];
			// Spend returning true means the profile is used up and is dropped from the queue.
			if (abilityProfile.Spend())
			{
				profiles[actor].RemoveAt(0);
			}
		}
		return (abilityProfile != null) ? abilityProfile.profile : null;
	}

	private T LastProfile<T>(Dictionary<Actor, List<AbilityProfile<T>>> profiles, Actor actor) where T : class
	{
		AbilityProfile<T> abilityProfile = null;
		if (profiles.ContainsKey(actor) && profiles[actor].Count != 0)
		{
			abilityProfile = profiles[actor][0];
		}
		return (abilityProfile != null) ? abilityProfile.profile : null;
	}

	private void PushProfile<T>(AbilityProfile<T> profile, Dictionary<Actor, List<AbilityProfile<T>>> profiles, Actor actor, bool onTop) where T : class
	{
		AbilityProfile<T> abilityProfile = FindTheSame(actor, profile, profiles, true);
		TryStack(actor, abilityProfile, profiles);
		// A new or non-stackable profile is added as a fresh copy. A stacked one is moved to the
		// front or the back according to onTop.
		if (abilityProfile == null || !abilityProfile.IsStackable)
		{
			AbilityProfile<T> element = profile.MakeTheSame() as AbilityProfile<T>;
			if (onTop)
			{
				profiles[actor].Insert(0, element);
			}
			else
			{
				profiles[actor].Add(element);
			}
		}
		else if (abilityProfile != null)
		{
			profiles[actor].Remove(abilityProfile);
			if (onTop)
			{
				profiles[actor].Insert(0, abilityProfile);
			}
			else
			{
				profiles[actor].Add(abilityProfile);
			}
		}
	}

	public void RemoveAllSatelites<T>(Actor actor)
	{
		if (_actorSatelites.ContainsKey(actor))
		{
			List<IInfluenceSatelite> list = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			list.ForEach(delegate(IInfluenceSatelite s)
			{
				// Matches the satellite's own type. RemoveAllTimeSatelites instead matches the
				// type wrapped by ActorTimeSatelite.
				if (s is T)
				{
					(s as ActorAction).Terminate();
				}
			});
		}
	}

	public void RemoveAllTimeSatelites<T>(Actor actor, ActorAbilityProfile parent)
	{
		if (_actorSatelites.ContainsKey(actor))
		{
			List<IInfluenceSatelite> list = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			list.ForEach(delegate(IInfluenceSatelite s)
			{
				ActorTimeSatelite actorTimeSatelite = s as ActorTimeSatelite;
				// A null parent matches timed satellites from any ability.
				if (actorTimeSatelite != null && actorTimeSatelite.cmd is T && (parent == null || actorTimeSatelite.parent == parent))
				{
					(s as ActorAction).Terminate();
				}
			});
		}
	}

	private static void RemoveAbilityProfiles<T>(Dictionary<Actor, List<AbilityProfile<T>>> profiles, ActorAbilityProfile ability) where T : class
	{
		foreach (KeyValuePair<Actor, List<AbilityProfile<T>>> profile in profiles)
		{
			// Runs over every actor, because one ability's profiles may sit in other actors'
			// queues.
			profile.Value.RemoveAll((AbilityProfile<T> p) => p.parent == ability);
		}
	}

	public override void Start()
	{
		// Needed before queued area effects can ever start.
		_resolver.events.OnAttackStarted += Handle_AttackStarted;
		base.Start();
	}

	private void ClearSatelites(Dictionary<Actor, List<IInfluenceSatelite>> satelites)
	{
		foreach (KeyValuePair<Actor, List<IInfluenceSatelite>> satelite in satelites)
		{
			// A copy, because Terminate calls back into Handle_ActorSateliteFinish, which removes entries.
			new List<IInfluenceSatelite>(satelite.Value).ForEach(delegate(IInfluenceSatelite s)
			{
				(s as ActorAction).Terminate();
			});
		}
		satelites.Clear();
	}

	protected override void Release()
	{
		// Works on a copy because Handle_ActionFinish removes terminated actions from the live
		// list.
		new List<GameAction>(_actionsStarted).ForEach(delegate(GameAction c)
		{
			c.Terminate();
		});
		_actionsStarted.Clear();
		ClearSatelites(_actorSatelites);
		ClearSatelites(_actorPassiveSatelites);
		foreach (KeyValuePair<Actor, List<ActorAbilityProfile>> ability in _abilities)
		{
			ability.Value.ForEach(delegate(ActorAbilityProfile a)
			{
				a.Destroy();
			});
		}
		_abilities.Clear();
		_resolver.events.OnAttackStarted -= Handle_AttackStarted;
		base.Release();
	}

	public static float GetRadiusDragEffect(double radius)
	{
		// An infinite radius maps to 15; any other value is just narrowed to float, for example
		// 4.0 stays 4.
		return (float)(double.IsPositiveInfinity(radius) ? 15.0 : ((double)(float)radius));
	}

	public static Vector3? GetAOECenter(ActorsResolver resolver, Actor actor, ActorTargets targets, ActorAOECenterSelection centerSelectionType)
	{
		if (centerSelectionType == ActorAOECenterSelection.RANDOM_TARGET)
		{
			// RANDOM_TARGET returns null when the actor has no targets.
			IList<Actor> list = resolver.Targets(actor.GetState().team, targets);
			if (0 < list.Count)
			{
				Actor actor2 = list[UnityEngine.Random.Range(0, list.Count)];
				return actor2.GetView().position;
			}
		}
		else
		{
			if (centerSelectionType == ActorAOECenterSelection.SELF_POSITION)
			{
				return actor.GetView().position;
			}
			if (centerSelectionType == ActorAOECenterSelection.TARGET_POSITION)
			{
				// TARGET_POSITION returns null if the target is lost.
				if (!actor.GetState().isTargetLost)
				{
					return actor.GetState().target.GetView().position;
				}
			}
			else
			{
				if (centerSelectionType == ActorAOECenterSelection.SCREEN_CENTER)
				{
					// Uses integer halves of the screen size, for example 1081 x 1921 gives (540,
					// 960).
					return CombatInputResolver.Screen2Ground3D(new Vector2(Screen.width / 2, Screen.height / 2));
				}
				if (centerSelectionType == ActorAOECenterSelection.RANDOM_POSITION)
				{
					return actor.GetView().GetPositionByPosition2D(resolver.ctx.processes.Get<DungeonPathfindingResolver>().FindAnyPositionForAOECenter());
				}
			}
		}
		return null;
	}

	public static void Emmit(ActorsResolver resolver, ActionWait<AOEStartParams> action, Vector3? position, Actor actor, ActorAOEProfile profile, ActorTargets targets)
	{
		Vector2 forward2D = actor.GetView().forward2D;
		// Center priority: the explicit position, then the profile's center selection, then the
		// actor's own position if useSelfPosition is 1. Otherwise the action is queued for the
		// next attack start.
		if (position.HasValue)
		{
			resolver.abilityResolver.StartAction(action, new AOEStartParams(position.Value, forward2D));
			return;
		}
		Vector3? aOECenter = GetAOECenter(resolver, actor, targets, profile.centerSelectionType);
		if (aOECenter.HasValue)
		{
			resolver.abilityResolver.StartAction(action, new AOEStartParams(aOECenter.Value, forward2D));
		}
		else if (profile.useSelfPosition == 1)
		{
			resolver.abilityResolver.StartAction(action, new AOEStartParams(actor.GetView().position, forward2D));
		}
		else
		{
			resolver.abilityResolver.AddAOE(actor, action);
		}
	}

	public static void Emmit(ActorsResolver resolver, Actor actor, Vector3? position, ActorAOEProfile profile, ActorTargets targets, object parent)
	{
		Actor.State state = actor.GetState();
		List<ActionWait<AOEStartParams>> list = new List<ActionWait<AOEStartParams>>();
		// Builds a single timed area effect, wrapped in a one-item sequence.
		AOE item = new AOE(resolver, state.team, targets)
		{
			duration = profile.duration,
			period = profile.period,
			form = profile.form,
			delay = profile.delay,
			doDelegate = new AOECommon(actor, profile)
		};
		list.Add(item);
		// parent lets Handle_AbilityCoolDownFinished remove this sequence from the queue when the
		// ability's cooldown ends.
		ActionWaitSequence<AOEStartParams> action = new ActionWaitSequence<AOEStartParams>(resolver, list)
		{
			parent = parent
		};
		Emmit(resolver, action, position, actor, profile, targets);
	}
}
