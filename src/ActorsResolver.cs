/*
 * Runs combat for the actors of one dungeon. It keeps filtered views of the dungeon's entities
 * (all, live, per team, healers, controllables) and decides miss, crit, block, dodge and damage
 * for each attack. It applies hit point changes through shields and god mode, and picks targets
 * with an aggro score. Attacks flow ApplyAttack → Hit → HitOneTarget → ChangeHp, while stuns,
 * knockback, satellites and projectiles go to an AbilityResolver that only exists after Start has
 * called Init. Deaths, injuries and turns are raised on ActorsEvents, and the handlers subscribed
 * in Init refilter actors, remove their state or make autopilots pick new targets.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Zenmetor.RuntimeDataProtection;

/// <summary>
/// Runs as a GameProcess: Start subscribes everything, and Terminate tears it down only if the
/// process has started.
/// </summary>
public class ActorsResolver : GameProcess
{
  /// <summary>
  /// Kinds of floating combat text; GetActorInfo maps each to a localization key spelled the same
  /// way.
  /// </summary>
  public enum TextType
  {
    BLOCK,
    MISS,
    DODGE,
    IMMUNE
  }

	/// <summary>
	/// Concrete resolver created in Init. Calls made before Start find it null.
	/// </summary>
	private AbilityResolver					_abilityResolver;
	private DungeonContext					_dungeon;

	/// <summary>
	/// Has no predicate, so dead actors that are still in the entity set (cadavers) stay in it
	/// until RemoveActor. RemoveHeroCadavres and Handle_Update rely on this.
	/// </summary>
	private EntityClassFilter<Actor>		_allActors;
	/// <summary>
	/// These predicates read mutable state (alive flag, team, healer, isControllable), so
	/// UpdateFilters must run after any of them changes; TotalLockHero, RemoveActorState and the
	/// turn handlers do this.
	/// </summary>
	private EntityClassFilter<Actor>		_allLiveActors;
	private EntityClassFilter<Actor>		_heroes;
	private EntityClassFilter<Actor>		_monsters;
	private EntityClassFilter<Actor>		_heroesHealers;
	private EntityClassFilter<Actor>		_monstersHealers;
	private EntityClassFilter<Actor>		_controllables;
  /// <summary>
  /// Every entry is terminated and the list cleared in Shutdown.
  /// </summary>
  private List<ActorAction>				_actions;
 	/// <summary>
 	/// Built once in the constructor from the configured healerToAttackerDecreasePercent, negated
 	/// so the PERCENT modification lowers damage. With 30, each carries -30.
 	/// TurnAnyHealerToAttacker adds these same four instances to a converted healer.
 	/// </summary>
 	private ActorModification						healerToAttacker1;
 	private ActorModification						healerToAttacker2;
 	private ActorModification						healerToAttacker3;
 	private ActorModification						healerToAttacker4;

  /// <summary>
  /// Supplies new actor ids and records attacker counts and taunt order; TPS reads those records.
  /// </summary>
  public ActorsStatistics					statistics = new ActorsStatistics();
  /// <summary>
  /// Exposes the ability resolver as its interface; assigned in Init and set back to null in
  /// Shutdown.
  /// </summary>
  public IAbilityResolver					abilityResolver { get; private set; }
  public DungeonContext						ctx { get { return _dungeon; } }
  /// <summary>
  /// Each list property wraps the filter's current result read-only, so callers can't add or remove
  /// actors through it.
  /// </summary>
  public IList<Actor>							controllables{ get { return _controllables.Get().AsReadOnly(); } }
  public IList<Actor>							allHeroes { get { return _heroes.Get().AsReadOnly(); } }
  public IList<Actor>							allMonsters { get { return _monsters.Get().AsReadOnly(); } }
  public IList<Actor>							allMonsterHealers { get { return _monstersHealers.Get().AsReadOnly(); } }
  public IList<Actor>							allActors { get { return _allLiveActors.Get().AsReadOnly(); } }
  public int										monstersAmount { get { return _monsters.Get().Count; } }

  /// <summary>
  /// Checked by CheckGodMode against originTeam rather than team, so a hero turned to the monster
  /// side keeps hero god mode.
  /// </summary>
  public Encrypted<bool>									godMode = (Encrypted<bool>)false;
  public Encrypted<bool>									godModeForMonsters = (Encrypted<bool>)false;
  /// <summary>
  /// Vertical offset for stacked debug texts over one actor. ShowPropertyDebugInfo increments it,
  /// and Handle_Update resets it before each actor updates.
  /// </summary>
  private static float							_debugInfoPadding = 0;

  public ActorsEvents						events = new ActorsEvents();

	/// <summary>
	/// The configuration under ctx.app.conf must already be loaded, because the healer-to-attacker
	/// modifications read it here.
	/// </summary>
	public ActorsResolver(DungeonContext dungeon)
	{
		_dungeon = dungeon;
		_allActors = new EntityClassFilter<Actor>(_dungeon.entities);
		_allLiveActors = new EntityClassFilter<Actor>(_dungeon.entities, a => a.isAlive);
		_heroes = new EntityClassFilter<Actor>(_dungeon.entities, (a) => (a.isAlive && a.GetState().team == Team.HEROES));
		_monsters = new EntityClassFilter<Actor>(_dungeon.entities, a => (a.isAlive && a.GetState().team == Team.MONSTERS));
		_heroesHealers = new EntityClassFilter<Actor>(_dungeon.entities, a => (a.isAlive && a.GetState().team == Team.HEROES && a.GetState().healer == true));
		_monstersHealers = new EntityClassFilter<Actor>(_dungeon.entities, a => (a.isAlive && a.GetState().team == Team.MONSTERS && a.GetState().healer == true));
		_controllables = new EntityClassFilter<Actor>(_dungeon.entities, a => (a.isAlive && a.GetState().isControllable == true));
		_actions = new List<ActorAction>();
		_debugInfoPadding = 0;
		healerToAttacker1 = new ActorModification(ActorProperty.DAMAGE, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		healerToAttacker2 = new ActorModification(ActorProperty.DAMAGE_OFF_HAND, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		healerToAttacker3 = new ActorModification(ActorProperty.MAGIC_DAMAGE, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		healerToAttacker4 = new ActorModification(ActorProperty.MAGIC_DAMAGE_OFF_HAND, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
	}

  //
  //	ACTOR FINDING
  //
	public Boolean ContainActor(Actor actor) { return _allActors.Contains(actor); }

  /// <summary>
  /// Looks only at live actors; List.Find returns null when no id matches.
  /// </summary>
  public Actor ActorById(Int32 idInt) {
    return _allLiveActors.Get().Find(a => a.idInt == idInt);
  }

  public Actor ActorByRefId(String refId) {
    return _allLiveActors.Get().Find(a => (a.GetState().reference.id == refId));
  }

  /// <summary>
  /// SingleOrDefault yields null for actors that aren't party heroes, and throws if two party
  /// heroes share the reference id.
  /// </summary>
  public Hero FindHeroByActor(Actor actor) {
    return ctx.app.coreCtx.heroesInParty.SingleOrDefault(h => h.refId == actor.GetState().reference.id);
  }

  /// <summary>
  /// Returns the hero's slot negated, or 0 for an actor with no party hero. Slot 3 gives -3.
  /// GetOwnedHeroesSorted undoes the sign with Math.Abs.
  /// </summary>
  public Int32 SlotByActor(Actor actor) {
    Hero hero = FindHeroByActor(actor);
		return (hero == null ? 0 : -hero.slot);
	}

  //
  //	CREATE/ADD/REMOVE ACTOR
  //
	public Actor CreateActor()
	{
    // The id comes from statistics.nextId. The actor isn't in the entity set yet; it joins only
    // through AddActor and the view start handler.
    Actor actor = new Actor(statistics.nextId);
		return actor;
	}

  /// <summary>
  /// Attaches the view and turns its collider on, then starts the view. The actor joins the
  /// entities and filters only when ActorViewStarter reports through Handle_ActorViewStarted.
  /// </summary>
  public void AddActor(Actor actor, GameObject go)
  {
    actor.Add(new Actor.View(ctx, actor, go));
    actor.GetView().ForceCollider(true);
		ActorViewStarter starter = new ActorViewStarter(actor);
		starter.OnActorViewStarted += Handle_ActorViewStarted;
		starter.Start();
	}
  
	public bool IsActorSelected(Actor actor)
	{
		// Assumes a CombatInputResolver process is registered in the dungeon's processes.
		CombatInputResolver processInput = ctx.processes.Get<CombatInputResolver>();
		return processInput.selectedActor == actor;
	}
	
  private void Handle_ActorViewStarted(Actor actor)
  {
    // A view can finish starting after this resolver has moved past Started; such an actor is
    // destroyed instead of joining a combat that is shutting down.
    if (actionState > ActionState.Started) {
      actor.Destroy();
      return;
    }
		// Modifications are committed before maxHP is read, so the actor starts at its modified
		// maximum.
		actor.GetState().confMgr.CommitModifications();
    actor.GetState().hp = actor.GetState().conf.maxHP;

    actor.Add(new Actor.Autopilot(actor, this));

		// Hands the debugger component direct references to state, view and autopilot for
		// inspection.
		ActorDebugger debugger = UnityUtils.GetComponent<ActorDebugger>(actor.GetView().go);
		debugger.state = actor.GetState();
		debugger.view = actor.GetView();
		debugger.autopilot = actor.GetAutopilot();

    // Adding to the entity set is what makes the actor visible to every filter; OnActorStarted is
    // raised only after that.
    _dungeon.entities.Add(actor);
    LangUtils.InvokeEvent(events.OnActorStarted, actor);
  }

  //
  //	ACTOR CHANGE HP
  //
  private void CheckGodMode(int deltaHp, Actor.State st, float oldHp)
  {
		// Runs after the hp change. With maxHP 100 and godModePartHp 0.2, the threshold is 20. A
		// hit from 50 down to 10 is clamped to 20. A hit from 20 down to 5 leaves 19, so below the
		// threshold each hit costs exactly 1. Any result at or below 0 becomes 1.
		Boolean toAssign = ((bool)godMode == true && st.originTeam == Team.HEROES) || ((bool)godModeForMonsters == true && st.originTeam == Team.MONSTERS);
  	if (toAssign == true)
  	{
	    if (deltaHp < 0)
	    {
				float part = st.conf.maxHP * ctx.app.conf.combat.godModePartHp;
				if (st.hp < part && oldHp > part) st.hp = part;
				else if (st.hp < part && oldHp <= part) st.hp = oldHp - 1;
	    }
			if (st.hp <= 0) st.hp = 1;
  	}
  }

	private int CheckShield(int deltaHp, Actor.State st)
	{
    // Returns 0 when no shield was involved (no shield, or a heal), and the hp change is applied
    // directly. Otherwise it returns a nonzero value that ChangeHp uses to know the shield
    // absorbed part or all of the change.
    if (st.shieldHp > 0 && deltaHp < 0)
    {
    	// Shield 10 and delta -15 give sp = -5: the shield empties, hp drops by 5 and -5 is
    	// returned. Shield 10 and delta -4 leave 6 shield, hp untouched, and -4 returned. Delta
    	// -10 exactly empties the shield, with hp unchanged.
    	int sp = (int)st.shieldHp + deltaHp;
    	if (sp < 0)
    	{
    		st.shieldHp = 0;
    		st.hp += sp;
    		return sp;
    	}
    	st.shieldHp += deltaHp;
    	return deltaHp;
    }
    
    st.hp += deltaHp;
    return 0;
	}

	public void ChangeHp(Actor actor, int deltaHp, bool crit, bool withText)
	{
		Actor.State state = actor.GetState();
		float oldHp = state.hp;
	  // Returns before anything else, so heals are skipped too, and no text or event is produced.
	  if (state.immunity.forDamage || state.movingToVisibleArea) return;

    Actor.View view = actor.GetView();
    UIFloatingStyle textType;
    if (crit) textType = (deltaHp > 0) ? UIFloatingStyle.COMBAT_CRITICAL_HEAL : UIFloatingStyle.COMBAT_CRITICAL_DAMAGE;
    else textType = (deltaHp > 0) ? UIFloatingStyle.COMBAT_HEAL : UIFloatingStyle.COMBAT_DAMAGE;
    
    // From here on state.hp already holds the new value, while oldHp keeps the value from before
    // shields and god mode.
    int shield = CheckShield(deltaHp, state);
    if (withText == true)
    {
			// When a shield took part, only the change that reached hp is shown, and nothing is
			// shown if the shield absorbed it all. Otherwise the raw delta is shown. Heals are
			// offset 40 units left and damage 40 right.
			if (shield != 0)
			{
				if (oldHp != state.hp) UIFloatingManager.AddText((state.hp - oldHp).ToString(), ctx.WorldToUIPosition(view.textPosition) + new Vector3((deltaHp > 0 ? -40 : 40), 0, 0), textType);
			}
			else
			{
				UIFloatingManager.AddText(deltaHp.ToString(), ctx.WorldToUIPosition(view.textPosition) + new Vector3((deltaHp > 0 ? -40 : 40), 0, 0), textType);
			}
    }      
      
		// Text is emitted before god mode clamps hp, so the number shown can differ from the hp
		// actually lost.
		CheckGodMode(deltaHp, state, oldHp);
    // OnActorChangedHp fires only on a real change, so a fully absorbed hit doesn't wake healers.
    // ChangeHp never raises OnActorKilled; its callers do.
    if (oldHp != state.hp) LangUtils.InvokeEvent(events.OnActorChangedHp, actor);
  }

	private void ChangeHpWithEffects(Actor actor, int deltaHp, bool crit)
  {
		ChangeHp(actor, deltaHp, crit, true);
  }

	//
	// OTHER
	//
  public void PrepareToCombat(Actor actor)
  {
    // Clears the approach flags so the actor counts for aggro again, tells the ability resolver to
    // skip its first cast, and forces the health bar visible.
    Actor.State st = actor.GetState();
    st.movingToVisibleArea = false;
    st.invisibleForAggroList = false;
    st.resetTimeBeforeChangingPosition();
		_abilityResolver.SkipFirstCast(actor);
		actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
  }

  public void TotalLockHero(Actor actor)
  {
    // Dropping isControllable removes the actor from _controllables once UpdateFilters
    // re-evaluates it.
    actor.GetState().underResolverControl = true;
    actor.GetView().iconsEnabled = false;
    actor.GetState().isControllable = false;
    UpdateFilters(actor);
  }

  public void TotalUnLockHero(Actor actor)
  {
    actor.GetState().underResolverControl = false;
    actor.GetView().iconsEnabled = true;
    actor.GetState().isControllable = true;
    UpdateFilters(actor);
  }

 	public void Modify(Actor actor, List<ActorModification> modifications)
  {
    // A null list is a no-op. All modifications are added first and committed once. Hit,
    // GetAbilityDamage and PrepareHitProfile bracket their calculations with Modify/UnModify so
    // the attack-specific modifiers exist only during them.
    if (modifications != null) {
      modifications.ForEach(m => {
        actor.GetState().confMgr.AddModification(m);
      });
			actor.GetState().confMgr.CommitModifications();
    }
  }

 	public void UnModify(Actor actor, List<ActorModification> modifications)
  {
    if (modifications != null) {
      modifications.ForEach(m => {
        actor.GetState().confMgr.RemoveModification(m);
      });
			actor.GetState().confMgr.CommitModifications();
    }
  }

	private float GetATK(Actor.State actor, DamageType damageType, Boolean isOffHand)
	{
    // Chooses physical or magic and main or off hand, then applies a random spread. Damage 100
    // with dispersion 0.1 gives 90 to 110. Off-hand results are then scaled by offHandPower, so 80
    // at power 0.5 gives about 40.
    float atk = !isOffHand ? actor.conf.damage : actor.conf.damageOffHand;
    if (damageType == DamageType.MAGIC) {
		  atk = !isOffHand ? actor.conf.damageMagic : actor.conf.damageMagicOffHand;
    }
    float dispersion = !isOffHand ? actor.conf.dispersion : actor.conf.dispersionOffHand;
    atk *= 1 + UnityEngine.Random.Range(-dispersion, dispersion);
    return isOffHand ? (atk * actor.conf.offHandPower) : atk;
	}

	private float GetATKForSecondDamageType(Actor.State actor, DamageType damageType, Boolean isOffHand)
	{
    // Same choice of values as GetATK but without the random spread.
    float atk = !isOffHand ? actor.conf.damage : actor.conf.damageOffHand;
    if (damageType == DamageType.MAGIC) {
		  atk = !isOffHand ? actor.conf.damageMagic : actor.conf.damageMagicOffHand;
    }
    return isOffHand ? (atk * actor.conf.offHandPower) : atk;
	}

	public float GetDefence(Actor.State actor, DamageType damageType)
	{
		if (damageType == DamageType.MAGIC) return actor.conf.magicDefence;
    return actor.conf.defence;
	}

	private int GetDeltaHp(Actor.State target, Actor.State actor, DamageType damageType, Boolean crit, Boolean isOffHand)
	{
		// Healers return the raw attack as a positive heal, ignoring defence and crit. Everyone
		// else returns negative damage after defence.
		if (actor.healer == true)
		{
			return Mathf.RoundToInt(GetATK(actor, damageType, isOffHand));
		}
		
    float atk = GetATK(actor, damageType, isOffHand);
    float def = GetDefence(target, damageType);
    // Attack 50 against defence 20 with minDamagePart 0.1 gives max(30, 5) = 30, returned as -30.
    float deltaHp = crit ? GetDeltaHpAccordingDefence(atk, def, actor.conf.critRateCoef) : GetDeltaHpAccordingDefence(atk, def);
    return -1 * Mathf.RoundToInt(deltaHp);
	}

	private int GetDeltaHpForSecondDamageType(Actor.State target, Actor.State actor, DamageType damageType, Boolean isOffHand)
	{
		// The second damage type never crits; it uses the non-crit defence formula.
		if (actor.healer == true)
		{
			return Mathf.RoundToInt(GetATKForSecondDamageType(actor, damageType, isOffHand));
		}
    float atk = GetATKForSecondDamageType(actor, damageType, isOffHand);
    float def = GetDefence(target, damageType);
    float deltaHp = GetDeltaHpAccordingDefence(atk, def);
    return -1 * Mathf.RoundToInt(deltaHp);
	}

  public int GetDeltaHpAccordingDefence(float damage, float defence, float critRateCoef)
  {
    // With crit coefficient 2, damage 50 and defence 40: 2 × 10 = 20 against a floor of 0.1 × 50 ×
    // 2 = 10, so 20. The outer Max keeps the result at 0 or above.
    float unoptimizedDamage = critRateCoef * (damage - defence);
    float minDamage = ctx.app.conf.combat.minDamagePart * damage * critRateCoef;
    return Mathf.RoundToInt(Mathf.Max(0, Mathf.Max(unoptimizedDamage, minDamage)));
  }

  public int GetDeltaHpAccordingDefence(float damage, float defence)
  {
    // Damage 30 against defence 50 gives -20, but the floor 0.1 × 30 = 3 makes the result 3.
    float unoptimizedDamage = (damage - defence);
    float minDamage = ctx.app.conf.combat.minDamagePart * damage;
    return Mathf.RoundToInt(Mathf.Max(0, Mathf.Max(unoptimizedDamage, minDamage)));
  }
  
	private List<Actor> GetTargetsByHitForm(Actor actor, Actor mainTarget, ActorHitProfile profile, Vector3? position)
	{
    // Candidates come from the attacker's own targets setting, so a healer's form covers allies
    // and an attacker's covers enemies.
    IList<Actor> allTargets = Targets(actor);
    List<Actor> targets = new List<Actor>(allTargets.Count);
    Vector2 hitFormCenter = actor.GetState().obstacle.position;
    // A given position replaces the attacker's center, taking its x and z as the 2D plane.
    if(position.HasValue) hitFormCenter = new Vector2 (position.Value.x, position.Value.z);
    foreach (Actor target in allTargets) {
	    if (profile.currentOneHandProfile.form.isPositionInside(
	    	hitFormCenter,
	    	actor.GetView().forward2D, 
	    	target.GetState().obstacle.position, 
	    	target.GetState().obstacle.radius)
	    )
	    {
      	targets.Add(target);
	    }
	  }
	  return targets;
	}	
	
	public void ApplyAttack(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile)
	{
	  // Projectile attacks are queued as an action on the ability resolver.
	  // Handle_ActorHitByProjectile, bound to OnActorHitByProjectile, calls Hit with an impact
	  // position and no approach profile; that null profile sends the reach check to the
	  // projectile branch.
	  if (profile.currentOneHandProfile.useProjectile) {
	    ActorActionHitByProjectile action = new ActorActionHitByProjectile(this, target, actor, profile);
	    _abilityResolver.StartAction(action);
	  }
	  else {
	    Hit(target, actor, profile, approachProfile);
	  }
	}
	
  private Boolean HitOneTarget(Actor target, Actor actor, ActorHitProfile profile)
  {
		// Returns true when the hit was neither blocked nor dodged, even if the profile deals no
		// damage.
		if (target.isAlive == false) return false;
	
  	Actor.State stActor = actor.GetState();
  	Actor.State stTarget = target.GetState();
  	ActorHitOneHandProfile hitNow = profile.currentOneHandProfile;
  	
  	// Block and dodge are never rolled for healers or when alwaysHit is 1. Dodge is rolled only if
  	// block failed, so at most one of the two texts shows.
  	Boolean block = (profile.alwaysHit != 1) && (!stActor.healer && RandomUtils.RaffleOffPercent(stTarget.conf.blockRate));
  	if (block == true) ShowActorInfo(target, ActorsResolver.TextType.BLOCK);
  	
  	Boolean dodge = (profile.alwaysHit != 1) && (!block && !stActor.healer && RandomUtils.RaffleOffPercent(stTarget.conf.dodgeRate));
  	if (dodge == true) ShowActorInfo(target, ActorsResolver.TextType.DODGE);
  	
  	Boolean hit = (!dodge && !block);
  	if (hit == true) 
  	{
			float oldHp = stTarget.hp;
			int deltaHp = 0;
			int deltaHp2 = 0;
			// Both damage types are summed into one ChangeHp call, so the target shows a single
			// number.
			if (hitNow.makeDamage != 0)
			{
				deltaHp = GetDeltaHp(stTarget, stActor, hitNow.mainDamageType, profile.crit, profile.isOffHand);
				deltaHp2 = GetDeltaHpForSecondDamageType(stTarget, stActor, hitNow.secondDamageType, profile.isOffHand);
	      ChangeHpWithEffects(target, deltaHp + deltaHp2, profile.crit);
			}
			
			// The hp actually lost, after shields, immunity and god mode; 0 if nothing reached hp.
			float deltaHp3 = oldHp - stTarget.hp;
      // Healing hits skip attacker bookkeeping, kill and injury events, and the control effects
      // below.
      if (stActor.healer == false)
      {
				_abilityResolver.TryChangeAttakerHp(actor, target, deltaHp3, deltaHp, deltaHp2, profile);
	      if (stTarget.hp <= 0)
	      {
	        LangUtils.InvokeEvent(events.OnActorKilled, target);
	      }
	      else
	      {
        	// Recording the attacker lets TPS weight this attacker by its DPS when the target next
        	// picks a target.
        	AddAttacker(target, actor);
        	LangUtils.InvokeEvent(events.OnActorInjured, target, actor);
					// Bleeds only when hp really dropped, so a fully shielded hit doesn't bleed.
					if (deltaHp3 != 0) target.GetView().Bleed();
        	_abilityResolver.Stun(target, hitNow.stunProfile);
        	_abilityResolver.KnockBack(actor.GetState().obstacle.position, actor, target, hitNow.knockBack);
        	_abilityResolver.TurnToEvil(target, hitNow.turnToEvil);
      	}
      }
      
      // Satellites and damage-over-time apply to any surviving target, whether the attacker is a
      // healer or not.
      if (stTarget.hp > 0)
      {
        _abilityResolver.TryAddSatelite(target, hitNow.satelitesForTarget);
        _abilityResolver.Dot(actor, target, hitNow.dot, false);
      }
  	}

  	return hit;
  }
	
	private void Hit(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile)
  {
		Hit(target, actor, profile, approachProfile, null);
  }

  private void Hit(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile, Vector3? position)
  {
		ActorHitOneHandProfile hitNow = profile.currentOneHandProfile;
  	// Only a single-target hit on a dead target stops here. Form and AoE hits continue, because
  	// they can still reach other actors.
  	if (hitNow.form == null && hitNow.aoe == null && target.isAlive == false) return;

    // The forAttack modifiers stay on through damage resolution and come off before the AoE is
    // emitted, so the AoE never sees them.
    Modify(actor, profile.forAttack);
    
    // The miss was decided earlier by PrepareHitProfile. A miss shows text and deals no direct
    // damage, but the AoE below is still emitted.
    if (profile.miss == true)
    {
      ShowActorInfo(target, ActorsResolver.TextType.MISS);
    }
		else if (hitNow.form != null)
		{
	    // Every target inside the form is struck separately. Sound and shake play once, even if
	    // the form held no one.
	    List<Actor> targets = GetTargetsByHitForm(actor, target, profile, position);
	    targets.ForEach(t => {
	    		HitOneTarget(t, actor, profile);
	    });
			
			SoundManager.PlaySound(hitNow.hitSoundId);
			_abilityResolver.TryShake(profile);
		}
		else
		{
			// Melee hits reach if the target is within the attack distance stretched by
			// notMissDistancePercent. Projectile hits reach when there is no projectile profile,
			// when it is self-guided, or when the impact point lies close enough to the target.
			Boolean isTargetReachableInNotMissZone = (approachProfile != null && IsTargetReachableInNotMissZone(actor, target, approachProfile));
			Boolean isTargetReachableByProjectile = (approachProfile == null && (hitNow.projectile == null || IsTargetReachableByProjectile(target, hitNow.projectile, position)));
    	if (isTargetReachableInNotMissZone == true || isTargetReachableByProjectile == true)
    	{
		  	// Sound and shake play only when HitOneTarget reports a landed hit.
		  	if (HitOneTarget(target, actor, profile))
		    {
		      SoundManager.PlaySound(hitNow.hitSoundId);
					_abilityResolver.TryShake(profile);
		    }
    	}
		}
    
    UnModify(actor, profile.forAttack);
    
    if (hitNow.aoe != null)
    {
			// The AoE centers on the impact position if one is given, otherwise on the target, or
			// on the attacker when useSelfPosition is set. A healer's AoE targets allies.
			Vector3 emmitPosition = (position == null ? target.GetView().position : position.Value);
			if (hitNow.aoe.useSelfPosition > 0) emmitPosition = actor.GetView().position;
			AbilityResolver.Emmit(this, actor, emmitPosition, hitNow.aoe, actor.GetState().healer ? ActorTargets.ALLIENS : ActorTargets.ENEMIES, hitNow.aoe);
    }
  }
  
  /// <summary>
  /// Without a damage profile the actor's normal attack (plus off-hand) is used. With one, a
  /// negative damage value is dealt with defence, and a positive value heals while ignoring defence.
  /// </summary>
  private int GetAbilityDamage(Actor target, Actor actor, ActorDamageProfile damageProfile, List<ActorModification> forAttack)
  {
  	int deltaHp = 0;
  	if (damageProfile == null)
  	{
	    Modify(actor, forAttack);
  		// The off-hand part reuses the main hand's damage type, with no crit on either part.
  		deltaHp = GetDeltaHp(target.GetState(), actor.GetState(), actor.GetState().hitProfile.mainHand.mainDamageType, false, false);
  		if (actor.GetState().hitProfile.useOffHand) deltaHp += GetDeltaHp(target.GetState(), actor.GetState(), actor.GetState().hitProfile.mainHand.mainDamageType, false, true);
	    UnModify(actor, forAttack);
  	}
  	else
  	{
  		Int32 damage = damageProfile.damage;
  		DamageType damageType = damageProfile.damageType;
  		// Example: damage -30 against defence 10 gives -20. Damage 30 gives +30 with defence 0.
  		deltaHp = (damage < 0 ? -1 : 1) * GetDeltaHpAccordingDefence(damage < 0 ? -damage : damage, damage > 0 ? 0f : GetDefence(target.GetState(), damageType));
  	}
  	return deltaHp;
  }
	
  public void HitOneTargetByDot(Actor target, Actor actor, ActorDotProfile profile)
  {
  	if (target.isAlive == false) return;
  	Actor.State stTarget = target.GetState();

		float oldHp = stTarget.hp;
		
		// Heals (positive values) change hp but raise no injury event. OnActorKilled is raised
		// here, because ChangeHp never raises it.
		int deltaHp = GetAbilityDamage(target, actor, profile.damageProfile, profile.forAttack);
    ChangeHp(target, deltaHp, false, true);

    if (stTarget.hp <= 0)
    {
      LangUtils.InvokeEvent(events.OnActorKilled, target);
    }
    else if (oldHp > stTarget.hp)
    {
      LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
    }
  }
	
	public void HitOneTargetByAOE(Actor target, Actor actor, Vector2 centerAOE, ActorAOEProfile profile)
  {
  	if (target.isAlive == false) return;
  	
  	Actor.State stTarget = target.GetState();

		float oldHp = stTarget.hp;

		// With makeDamage 0 no hp changes, yet a surviving target still receives the control
		// effects below.
		int deltaHp = profile.makeDamage == 0 ? 0 : GetAbilityDamage(target, actor, profile.damageProfile, profile.forAttack);
    if (deltaHp != 0) ChangeHp(target, deltaHp, false, true);

    if (stTarget.hp <= 0)
    {
      LangUtils.InvokeEvent(events.OnActorKilled, target);
    }
    else if (oldHp > stTarget.hp)
    {
      LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
    }
    
    if (stTarget.hp > 0)
    {
        _abilityResolver.Stun(target, profile.stunProfile);
        // Knockback pushes away from the AoE center rather than from the caster.
        _abilityResolver.KnockBack(centerAOE, actor, target, profile.knockBack);
        _abilityResolver.TurnToEvil(target, profile.turnToEvil);
        _abilityResolver.TryAddSatelite(target, profile.satelitesForTarget);
        if (profile.useTaunt == 1) _abilityResolver.Taunt(actor, target);
    }
  }

	public void KillActor(Actor target)
	{
		if (target.isAlive == false) return;
		
		// With hp 37.4 the delta is -38, aiming hp just below zero. No text is shown, and
		// OnActorKilled is raised regardless of the resulting hp.
		ChangeHp(target, -(Mathf.RoundToInt(target.GetState().hp) + 1), false, false);
		LangUtils.InvokeEvent(events.OnActorKilled, target);
	}

	public void HitByResurrectBomb(Actor target)
	{
		float oldHp = target.GetState().hp;
		int deltaHp = 0;
		// With bombBaseDamage 5 and party level 4 the base is 20. For hp 60, a revive-immune
		// target takes min(20, 30) = 20, and any other target takes max(20, 30) = 30.
		if(target.GetState().immunity.forRevive == true)
		{
		    deltaHp = Mathf.RoundToInt(Mathf.Min(ctx.app.conf.resurrect.bombBaseDamage * _dungeon.app.coreCtx.partyLevel, oldHp / 2.0f));
		}
		else
		{
		    deltaHp = Mathf.RoundToInt(Mathf.Max(ctx.app.conf.resurrect.bombBaseDamage * _dungeon.app.coreCtx.partyLevel, oldHp / 2.0f));
		}
    // Damage is capped to leave at least 1 hp: hp 10 against damage 30 becomes 9, leaving 1.
    if (oldHp <= deltaHp) deltaHp = Mathf.RoundToInt(oldHp) - 1;
    if (oldHp - deltaHp == 0) return;

    ChangeHp(target, -deltaHp, false, true);
    if (target.GetState().hp <= 0)
    {
      LangUtils.InvokeEvent(events.OnActorKilled, target);
    }
    else if (oldHp > target.GetState().hp)
    {
      LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
    }
  }
  
	public void HitByAbilityATK(Actor actor, Actor target)
	{
		float oldHp = target.GetState().hp;
				
		// Uses the actor's normal attack, off hand included, without crit rolls or forAttack
		// modifiers.
		int deltaHp = GetDeltaHp(target.GetState(), actor.GetState(), actor.GetState().hitProfile.mainHand.mainDamageType, false, false);
		if (actor.GetState().hitProfile.useOffHand) deltaHp += GetDeltaHp(target.GetState(), actor.GetState(), actor.GetState().hitProfile.mainHand.mainDamageType, false, true);

    ChangeHp(target, deltaHp, false, true);
    if (target.GetState().hp <= 0)
    {
      LangUtils.InvokeEvent(events.OnActorKilled, target);
    }
    else if (oldHp > target.GetState().hp)
    {
      LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
    }
	}

	public void PrepareHitProfile(Actor actor, ActorHitProfile newProfile)
	{
		// The forAttack modifiers are applied first, so hitRate, critRate and firerate include
		// them while the rolls are made.
		Modify(actor, newProfile.forAttack);
		Actor.State st = actor.GetState();

		newProfile.miss = false;
		
		if (st.healer == false && st.isTargetLost == false && newProfile.alwaysHit != 1 && newProfile.alwaysCrit != 1 && ctx.app.coreCtx.isTutorial == false)
		{
			// With a default of 5 and hitRate 90 the chance is 5 + 10 = 15 percent, then scaled by
			// missCoef.
			float missChancePercent = ctx.app.conf.combat.defaultMissChancePercent + (100 - st.conf.hitRate);
			newProfile.miss = RandomUtils.RaffleOffPercent(missChancePercent * st.missCoef);
		}
		// After a miss, missCoef is divided so the next miss is less likely: divisor 2 turns 15
		// percent into 7.5. Any non-miss resets it to 1, including cases where no roll was made.
		st.missCoef = newProfile.miss ? (st.missCoef / ctx.app.conf.combat.missChanceDivisor) : 1;
		// alwaysCrit 1 forces a crit, 0 forbids it, and any other value rolls critRate, but only
		// for non-healers that didn't miss.
		newProfile.crit = (newProfile.alwaysCrit == 1) || (newProfile.alwaysCrit != 0 && !newProfile.miss && st.healer == false && RandomUtils.RaffleOffPercent(st.conf.critRate));	
		// Seconds between attacks: firerate 2 gives 0.5.
		newProfile.timeByFireRate = 1f / st.conf.firerate;
		UnModify(actor, newProfile.forAttack);
	}

	public AbilityAttackProfile PopAttackProfile(Actor actor, Boolean forHit)
	{
		return PopAttackProfile(actor, forHit, true);
	}
	
	public AbilityAttackProfile PopAttackProfile(Actor actor, Boolean forHit, Boolean movingIsAvailable)
	{
		// Copies the actor's base profile and overlays the ability's profile when one was popped.
		// A forHit call fills only hitProfile, and any other call fills only approachProfile.
		AbilityAttackProfile profile = new AbilityAttackProfile();
		AbilityAttackProfile abilityProfile = _abilityResolver.PopAttackProfile(actor, forHit, movingIsAvailable);
		if (forHit == true)
		{
			if (abilityProfile != null && abilityProfile.hitProfile != null)
			{
				profile.hitProfile = new ActorHitProfile(actor.GetState().hitProfile).Override(abilityProfile.hitProfile);
			}
			else
			{
				profile.hitProfile = new ActorHitProfile(actor.GetState().hitProfile);
			}
		}
		if (forHit == false)
		{
			if (abilityProfile != null && abilityProfile.approachProfile != null)
			{
				profile.approachProfile = new ActorApproachProfile(actor.GetState().approachProfile).Override(abilityProfile.approachProfile);
			}
			else
			{
				profile.approachProfile = new ActorApproachProfile(actor.GetState().approachProfile);
			}
		}
		return profile;
	}

  public String MoveAnimationName(Actor actor, Boolean origin = false)
  {
    Actor.State st = actor.GetState();
		Boolean isThereRun = actor.GetView().IsThereAnimation(Actor.State.RUN_ANIMATION_NAME);
		// Running is chosen only if the view has a run clip and speed exceeds 10. origin ignores
		// the state's move override.
		String runName = (isThereRun && st.conf.speed > 10 ? Actor.State.RUN_ANIMATION_NAME : Actor.State.WALK_ANIMATION_NAME);
		if (origin == true) return runName;
		else return st.moveAnimationName.Length == 0 ? runName : st.moveAnimationName;
  }
	
  public String IdleAnimationName(Actor actor, Boolean origin = false)
  {
		if (origin == true) return Actor.State.IDLE_ANIMATION_NAME;
    String idle = actor.GetState().idleAnimationName;
    // An empty idle override falls back to the standard idle clip.
    return idle.Length == 0 ? Actor.State.IDLE_ANIMATION_NAME : idle;
  }
		
	public String IdleRandomAnimationName(Actor actor)
  {
		return Actor.State.IDLE_RANDOM_ANIMATION_NAME;
  }

  public IList<Actor> MembersOfTeam(Team team)
  {
    // Any team other than MONSTERS returns the live heroes.
    return (team == Team.MONSTERS) ? _monsters.Get().AsReadOnly() : _heroes.Get().AsReadOnly();
  }
	
	private void AddAttacker(Actor target, Actor actor)
	{
		// Adds one to the number of times actor has struck target.
		ActorsStatistics.AttackInfo attacker = statistics.ExpandAttackers(target, actor);
    attacker.amount++;
	}
	
	public void AddTauntAttacker(Actor target, Actor actor)
	{
		ActorsStatistics.AttackInfo attacker = statistics.ExpandAttackers(target, actor);
    // Stamps the next taunt order value; TPS adds it to minTauntAggro, so a later taunt outranks
    // an earlier one.
    attacker.taunt = statistics.nextTaunt;
	}

	public bool isEnemies(Actor actor1, Actor actor2)
  {
		// Compares current team, so a hero turned to evil counts as an enemy of heroes.
		return !(actor1.GetState().team == actor2.GetState().team);
  }
	
	public bool isAlliens(Actor actor1, Actor actor2)
  {
    return !isEnemies(actor1, actor2);
  }

  public ActorAlignment GetAlignment(Actor actor1, Actor actor2) {
		if (actor1 == null || actor2 == null) return ActorAlignment.NONE;
		if (isEnemies(actor1, actor2)) return ActorAlignment.ENEMY;
		return ActorAlignment.FRIEND;
	}

  public IList<Actor> Targets(Actor actor, ActorTargets targets)
  {
    return Targets(actor.GetState().team, targets);
  }
	
	public IList<Actor> Targets(Actor actor)
  {
    return Targets(actor.GetState().team, actor.GetState().targets);
  }
	
  /// <summary>
  /// ENEMIES and ALLIENS give live actors of the matching team. Any other value returns every actor
  /// in the entity set, dead ones included.
  /// </summary>
  public IList<Actor> Targets(Team team, ActorTargets targets)
  {
    if (targets == ActorTargets.ENEMIES) {
      return (team == Team.MONSTERS) ? _heroes.Get().AsReadOnly() : _monsters.Get().AsReadOnly();
    }
    if (targets == ActorTargets.ALLIENS) {
      return (team == Team.MONSTERS) ? _monsters.Get().AsReadOnly() : _heroes.Get().AsReadOnly();
    }
    return _allActors.Get().AsReadOnly();
  }

  public Boolean IsTarget(Actor actor, Actor target)
  {
    if (actor.GetState().targets == ActorTargets.ENEMIES) return isEnemies(actor, target);
    if (actor.GetState().targets == ActorTargets.ALLIENS) return isAlliens(actor, target);
    return true;
  }

  public Actor RandomTarget(Actor actor, ActorTargets targets) {
    IList<Actor> list = Targets(actor.GetState().team, targets);
    if (list.Count > 0) {
      // Integer Random.Range excludes its maximum, so the index is always valid. An empty list
      // gives null.
      return list[UnityEngine.Random.Range(0, list.Count)];
    }
    return null;
  }

  public Actor CheckAggroList(Actor actor)
  {
    Actor.State st = actor.GetState();
    IList<Actor> targets = Targets(actor);
    Actor target = null;
    float bestTPS = 0, tempTPS;
    float distance;
    foreach (Actor item in targets)
    {
      distance = Distance(actor, item);
      // An infinite autoAttackDistance removes the range limit. Only positive scores count, and on
      // a tie the earlier actor is kept. Null means nothing scored above 0.
      if (Double.IsPositiveInfinity(st.autoAttackDistance) || distance < st.autoAttackDistance)
      {
        tempTPS = TPS(actor, item, distance);
        if (tempTPS > 0 && bestTPS < tempTPS)
        {
          target = item;
          bestTPS = tempTPS;
        }
      }
    }
    return target;
  }

  public float Distance(Actor movable, Actor movableTarget)
  {
    // Edge to edge: centers 5 apart with radii 0.5 and 1 give 3.5. Overlapping actors get a
    // negative value.
    return Distance(movable, movableTarget.GetState().obstacle.position, movableTarget.GetState().obstacle.radius);
  }

  public float DistanceAOE(Vector2 position, Actor movableTarget)
  {
    // Distance from a point to the target's edge.
    return (position - movableTarget.GetState().obstacle.position).magnitude - movableTarget.GetState().obstacle.radius;
  }

  public float Distance(Actor movable, Vector2 position, float distance)
  {
    // The third parameter is subtracted as the other actor's radius.
    return (movable.GetState().obstacle.position - position).magnitude - movable.GetState().obstacle.radius - distance;
  }
  
  /// <summary>
  /// Static scratch lists shared by every instance and every GetDynamicObstacles call. A returned
  /// list is cleared and refilled by the next such call, so copy it if it must survive.
  /// </summary>
  private static List<ObstaclePS> tmpListObstacles1 = new List<ObstaclePS>(16);
  private static List<ObstaclePS> tmpListObstacles2 = new List<ObstaclePS>(16);

  public List<ObstaclePS> GetDynamicObstaclesForApproach(Actor actor, Actor target)
  {
		return GetDynamicObstaclesForApproach(actor, target, false);
  }
  
  public List<ObstaclePS> GetDynamicObstaclesForApproach(Actor actor, Actor target, Boolean withNearestToTraget)
  {
    List<ObstaclePS> result = tmpListObstacles1;
    result.Clear();
    // Keeps only actors more than 0.3 from the mover and, unless withNearestToTraget is set, also
    // more than 0.3 from the target. The mover and the target are never included.
    float maxDistance = 0.3f;

    foreach (Actor a in _allLiveActors.Get()) {
      if (actor != a && target != a) {
        if (maxDistance < Distance(a, actor)) {
          if (withNearestToTraget == true || maxDistance < Distance(a, target)) {
            result.Add(a.GetState().obstacle);
          }
        }
      }
    }
    return result;
  }

  public void GetDynamicObstaclesForApproach(Actor actor, Actor target, out List<ObstaclePS> excluded, out List<ObstaclePS> hard)
  {
    excluded = tmpListObstacles1;
    hard = tmpListObstacles2;
    excluded.Clear();
    hard.Clear();
    float distanceToHero = 0.45000002f;

    foreach (Actor a in _allLiveActors.Get())
    {
      if (actor != a && target != a)
      {
		// Actors clear of both the mover and the target by more than 0.45 go into excluded; the
		// rest go into hard.
		if (distanceToHero < Distance(a, actor) && distanceToHero < Distance(a, target)) excluded.Add(a.GetState().obstacle);
		else hard.Add(a.GetState().obstacle);
      }
    }
  }

  public List<ObstaclePS> GetDynamicObstaclesForMoving(Actor actor)
  {
    return GetDynamicObstaclesForMoving(actor, true);
  }
  
  public List<ObstaclePS> GetDynamicObstaclesForMoving(Actor actor, Boolean checkDistance)
  {
    List<ObstaclePS> result = tmpListObstacles1;
    result.Clear();
    float maxDistance = 0.3f;

    foreach (Actor a in _allLiveActors.Get()) {
      if (actor != a) {
        // With checkDistance false, every other live actor becomes an obstacle.
        if (checkDistance == false || maxDistance < Distance(a, actor)) {
          result.Add(a.GetState().obstacle);
        }
      }
    }
    return result;
  }

  public void GetDynamicObstaclesForMoving(Actor actor, out List<ObstaclePS> excluded, out List<ObstaclePS> hard)
  {
    excluded = tmpListObstacles1;
    hard = tmpListObstacles2;
    excluded.Clear();
    hard.Clear();
    float distanceToHero = 0.45000002f;

    foreach (Actor a in _allLiveActors.Get())
    {
      if (actor != a)
      {
		if (distanceToHero < Distance(a, actor)) excluded.Add(a.GetState().obstacle);
		else hard.Add(a.GetState().obstacle);
      }
    }
  }

  public Boolean IsTargetReachable(Actor movable, Actor movableTarget, ActorApproachProfile profile)
  {
		return Distance(movable, movableTarget) <= profile.attackDistance;
  }
  
  public Boolean IsTargetReachableInNotMissZone(Actor movable, Actor movableTarget, ActorApproachProfile profile)
  {
		// attackDistance 2 with notMissDistancePercent 25 reaches out to 2.5.
		return Distance(movable, movableTarget) <= profile.attackDistance * (1 + ctx.app.conf.combat.notMissDistancePercent / 100.0f);
  }
  
  private Boolean IsTargetReachableByProjectile(Actor target, ActorProjectileProfile projectile, Vector3? position)
  {
    // Self-guided projectiles always reach. Otherwise the same percent, divided by 100, serves
    // directly as the distance limit: 25 means 0.25 from the impact point to the target's edge.
    return (projectile.selfGuided == 1 || DistanceAOE(new Vector2(position.Value.x, position.Value.z), target) < ctx.app.conf.combat.notMissDistancePercent / 100.0f);
  }

  public float IsTargetReachableForTheTime(Actor movable, Actor movableTarget, ActorApproachProfile profile)
  {
    // Infinite attack distance means reachable now. Otherwise (distance minus range) divided by
    // speed: distance 6, range 2 and speed 4 give 1. The result is negative when already in range.
    if (float.IsPositiveInfinity(profile.attackDistance)) return 0;
    float distanceToTarget = Distance(movable, movableTarget) - profile.attackDistance;
    float reachableForTheTime = distanceToTarget / movable.GetState().conf.speed;
    return reachableForTheTime;
  }

  public float IsPositionReachableForTheTime(Actor movable, Vector2 position)
  {
    // Center to point, without radii, divided by speed.
    float distanceToTarget = (movable.GetState().obstacle.position - position).magnitude;
    float reachableForTheTime = distanceToTarget / movable.GetState().conf.speed;
    return reachableForTheTime;
  }

	public float TPS(Actor actor, Actor target, float distance)
  {
  	Actor.State stActor = actor.GetState();
  	Actor.State stTarget = target.GetState();
    // Higher scores win in CheckAggroList, and 0 means never chosen.
    if (stTarget.invisibleForAggroList == true) return 0;
  	// Healers score allies by missing health, so partHp 0.3 gives 0.7. A healer below
  	// healSeftHpPart scores itself with minTauntAggro.
  	if (isAlliens(actor, target) == true && stActor.healer == true)
		{
      if (stActor == stTarget && stTarget.partHp < ctx.app.conf.combat.healSeftHpPart)
			{
				return ctx.app.conf.combat.minTauntAggro;
			}
			return (1.0f - stTarget.partHp);
		}
		else if (isEnemies(actor, target) == true && stActor.healer == false)
		{
			Boolean isTargetForAbility = statistics.IsTargetForAbilityAttack(target, actor);
			if (isTargetForAbility == true) return ctx.app.conf.combat.minAbilityAttackAggro;
			Int32 wasTauntAttacker = statistics.WasTauntAttacker(actor, target);
			if (wasTauntAttacker > 0) return ctx.app.conf.combat.minTauntAggro + wasTauntAttacker;
			Boolean	wasAttacker = statistics.WasAttacker(actor, target) > 0;
			if (stActor.randomTarget == true) return ctx.app.conf.combat.minTauntAggro - UnityEngine.Random.Range(2, 6);
			if (stActor.isPreferingTarget(stTarget) == true) {
				if (stActor.lockInOnTarget == true) return ctx.app.conf.combat.minTauntAggro - 2 + (1.0f / (distance + 1));
				return wasAttacker ? (1 + (1.0f / (distance + 1))) * stTarget.DPS : 3 + (1.0f / (distance + 1));
			}
			return wasAttacker ? (1 + (1.0f / (distance + 1))) * stTarget.DPS : 1 + (1.0f / (distance + 1));
		}
    // Healers facing enemies and attackers facing allies score 0.
    return 0;
  }
  
  //
  //	EVENTS
  //
  private void Handle_Update300Ms()
  {
  	// Relays the application's timer tick to subscribers of the actor events.
  	LangUtils.InvokeEvent(events.OnUpdate300Ms);
  }

  private void Handle_Update100Ms()
  {
  	LangUtils.InvokeEvent(events.OnUpdate100Ms);
  }

  private void InvokeTeamMembershipChanged()
  {
    // Monsters are counted by current team, heroes by originTeam, so heroes turned to evil keep
    // the party alive.
    if (_monsters.Count() == 0) {
      LangUtils.InvokeEvent(events.OnAllMonstersKill);
    }
    int amountHeroes = 0;
    _allLiveActors.Get().ForEach(a => {
      if (a.GetState().originTeam == Team.HEROES) amountHeroes++;
    });
    if (amountHeroes == 0) {
      LangUtils.InvokeEvent(events.OnAllHeroesKill);
    }
  }
  
  private void TryTurnToBackOneHero()
  {
    // Restores one hero turned to evil by removing its turn-to-evil satellite; called when a hero
    // dies.
    foreach (Actor a in allMonsters)
    {
      if (a.GetState().originTeam == Team.HEROES && a.GetState().isTurnedToEvil == true)
      {
        _abilityResolver.RemoveAllTimeSatelites<ActorSateliteTurnToEvil>(a, null);
        break;
      }
    }
  }

  private void Handle_ActorKilled(Actor actor)
  {
    // The analytics check runs while the actor is still in the live filters; RemoveActorState then
    // marks it dead, refilters it and clears it as a target.
    if (allHeroes.Contains(actor)) GameAnalytics.LogFlurry_HERO_DEATH(ctx, actor);
    actor.GetAutopilot().Die();
  	RemoveActorState(actor);
    if (actor.GetState().originTeam == Team.HEROES) TryTurnToBackOneHero();
    InvokeTeamMembershipChanged();
  }

  private void Handle_ActorTurnBack(Actor actor)
  {
  	// Refilters first so the new team applies, then rebuilds the health bar and makes everyone
  	// drop the actor as a target.
  	UpdateFilters(actor);

    actor.GetView().CreateHealthBar(ctx);

    _allLiveActors.Get().ForEach(a => {
      a.GetState().RemoveTarget(actor);
    });
    actor.GetState().target = null;
    InvokeTeamMembershipChanged();
  }

  private void Handle_ActorTurnToEvil(Actor actor)
  {
  	UpdateFilters(actor);

    // The health bar type follows the actor's new team and is forced visible.
    actor.GetView().CreateHealthBar(ctx, (actor.GetState().team == Team.MONSTERS) ? HealthBar.Type.MONSTER : HealthBar.Type.HERO);
    actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
  	
    _allLiveActors.Get().ForEach(a => {
      a.GetState().RemoveTarget(actor);
    });
    actor.GetState().target = null;
    InvokeTeamMembershipChanged();
  }
  
  private void Handle_ActorDied(Actor actor)
  {
    // Destroys the actor and removes it from the entity set, which ends its cadaver.
    RemoveActor(actor);
  }

  private void Handle_ActorAutoAtack(Actor actor)
  {
    // Only actors whose autopilot is available pick a target by aggro.
    if (actor.GetState().autopilotAvailable) {
      actor.GetAutopilot().Attack(CheckAggroList(actor));
    }
  }

  private void Handle_AttackFinished(Actor actor, ActorHitProfile profile)
  {
    if (actor.isAlive == true)
    {
    	Actor.State st = actor.GetState();
      // Re-targets after each attack only for random-target actors that aren't locked in.
      if (st.autopilotAvailable && !st.lockInOnTarget && st.randomTarget) {
        actor.GetAutopilot().Attack(CheckAggroList(actor));
      }
    }
  }
  
  private void Handle_ActorInjured(Actor target, Actor actor)
  {
		if (actor.isAlive == false || target.isAlive == false) return;

  	Actor.State st = target.GetState();
  	Actor.Autopilot pilot = target.GetAutopilot();
    // Only non-healers running their autopilot without outside control respond to injury.
    Boolean thereAutopilot = st.autopilotAvailable && st.underControl == false;
    
		if (st.healer == false && thereAutopilot == true)
		{
			// Uncontrollable actors re-pick by aggro unless they use random targets or are locked
			// in with a target already set. Controllable actors with no target strike back at the
			// attacker.
			if (st.isControllable == false)
			{
				Boolean isLockIn = st.lockInOnTarget;
				Boolean isRandomTarget = st.randomTarget;
				if (isRandomTarget == false)
				{
					if (isLockIn == false || (isLockIn == true && st.target == null))
					{
						pilot.Attack(CheckAggroList(target));
					}
				}
			}
			else if (st.target == null)
			{
				pilot.Attack(actor);
			}
		}
  }

  private void Handle_ActorInjuredByAbility(Actor target)
  {
  }

  private void Handle_ActorChangedHp(Actor target)
  {
    // The changed actor's current team selects the healers. Each healer not under control, not
    // player-controllable and not moving to the visible area re-picks its target.
    List<Actor> targets = (target.GetState().team == Team.MONSTERS) ? _monstersHealers.Get() : _heroesHealers.Get();
    foreach (Actor a in targets)
    {
		if (a.GetState().isControllable == false && a.GetState().underControl == false && a.GetState().movingToVisibleArea == false)
		{
    	  a.GetAutopilot().Attack(CheckAggroList(a));
		}
    }
  }

  private void Handle_ActorTargetUnreachable(Actor actor, Actor target)
  {
  	Actor.State stateActor = actor.GetState();
  	// Only raises the flag; clearing it is left to other code.
  	stateActor.isTargetUnreachable = true;
  }

  private void Handle_Update()
  {
    // The path searcher's working time is reset each frame before any autopilot updates.
    PathSearcher.ResetWorkingTime();
    _abilityResolver.Handle_Update();
  	
  	// Updates every actor in the entity set, cadavers included, in autopilot, view, state order.
  	_allActors.Get().ForEach(a => {
  		_debugInfoPadding = 0;
      a.GetAutopilot().Update();
      a.GetView().Update();
      a.GetState().Update();
  	});
		LangUtils.InvokeEvent(events.OnUpdate);
  }

  private void Handle_ActorHitByProjectile(Actor target, Actor actor, ActorHitProfile profile, Vector3 position)
  {
    Hit(target, actor, profile, null, position);
  }

  private void Handle_ActorSpeedChange(Actor actor, float oldValue, float newValue)
  {
    actor.GetView().SetMovingSpeed(newValue);
    ShowPropertyDebugInfo("speed", actor, oldValue, newValue, 0);
  }
  
  private void Handle_ActorMaxHpChange(Actor actor, float oldValue, float newValue)
  {
  	// A max hp change sets hp to the new maximum, refilling it.
  	actor.GetState().hp = newValue;
  }
  
  private void Handle_ActorShieldMaxHpChange(Actor actor, float oldValue, float newValue)
  {
		// A shield max change refills the shield to the new maximum.
		actor.GetState().shieldHp = newValue;
    ShowPropertyDebugInfo("shield", actor, oldValue, newValue, 1);
  }
  
  private void Handle_ActorCooldownReductionChange(Actor actor, float oldValue, float newValue)
  {
  	_abilityResolver.ChangeCooldownCastAbilities(actor, newValue);
  }

  //
  //	OTHERS
  //
  public void UpdateFilters(Actor actor) {
    // Re-evaluates every filter predicate for this actor.
    _dungeon.entities.UpdateFilters(actor);
  }

	public void RemoveTarget(Actor actor)
	{
		_allLiveActors.Get().ForEach(a => {
  		a.GetState().RemoveTarget(actor);
		});
	}

  private void RemoveActorState(Actor actor)
  {
    // Marks the actor dead and refilters it out of the live filters, but leaves it in the entity
    // set as a cadaver until RemoveActor runs.
    CollectKilledActorStatistics(actor);
    _abilityResolver.RemoveActor(actor);

    actor.GetState().isAlive = false;
    actor.GetView().ForceCollider(false);
    statistics.RemoveActor(actor);

    UpdateFilters(actor);

	RemoveTarget(actor);
  }

  private void RemoveActor(Actor actor)
  {
    actor.Destroy();
    _dungeon.entities.Remove(actor);
  }

  public void ShowActorInfo(Actor actor, TextType type)
  {
    string strToInfo = GetActorInfo(type);
    UIFloatingManager.AddText(strToInfo, ctx.WorldToUIPosition(actor.GetView().textPosition), GetTextType(type));
  }

  public void ShowActorInfo(Actor actor, string text, TextType type)
  {
    // The localized text is used as a format string, with the given text in place of its first
    // placeholder.
    string strToInfo = string.Format(GetActorInfo(type), text);
    UIFloatingManager.AddText(strToInfo, ctx.WorldToUIPosition(actor.GetView().textPosition), GetTextType(type));
  }

  public void TurnAnyHealerToAttacker(Team team)
  {
		// Iterates over a copy because UpdateFilters changes the filter's list. Only the first
		// matching healer is converted before the loop breaks.
		List<Actor> list = new List<Actor>(_allLiveActors.Get());
		foreach (Actor a in list)
		{
			Actor.State st = a.GetState();
			if (st.team == team && st.healer == true)
			{
				st.healer = false;
				st.targets = ActorTargets.ENEMIES;
	    
			  // Swaps in the secondary approach and hit profiles, so a second conversion would
			  // swap them back.
			  var profile = st.approachProfile;
			  st.approachProfile = st.approachProfile2;
			  st.approachProfile2 = profile;
			  
			  var hitProfile = st.hitProfile;
			  st.hitProfile = st.hitProfile2;
			  st.hitProfile2 = hitProfile;
			  
      	st.confMgr.AddModification(healerToAttacker1);
      	st.confMgr.AddModification(healerToAttacker2);
      	st.confMgr.AddModification(healerToAttacker3);
      	st.confMgr.AddModification(healerToAttacker4);
			  st.target = null;
			  
			  UpdateFilters(a);
			  break;
			}
		}
  }

  public string GetActorInfo(TextType type)
  {
    // An unknown type returns an empty string.
    string strToInfo = string.Empty;
    switch (type) 
    {
    case TextType.BLOCK:
      strToInfo = Zenmetor.Localization.Strings.GetString("BLOCK");
      break;
    case TextType.MISS:
      strToInfo = Zenmetor.Localization.Strings.GetString("MISS");
      break;
    case TextType.DODGE:
      strToInfo = Zenmetor.Localization.Strings.GetString("DODGE");
      break;
    case TextType.IMMUNE:
      strToInfo = Zenmetor.Localization.Strings.GetString("IMMUNE");
      break;
    default:
      break;
    }
    return strToInfo;
  }

  private UIFloatingStyle GetTextType(TextType type)
  {
    // Every text type uses the same generic combat style.
    return UIFloatingStyle.COMBAT_GENERIC;
  }
  
  private void ShowPropertyDebugInfo(string name, Actor actor, float oldValue, float newValue, int precision)
  {
    // Shown only when the debug flag is set and the old value is defined. Each text stacks one
    // unit higher than the last.
    if (ctx.app.conf.combat.showActorModDebugInfo && oldValue != ActorConf.UNDEF_VALUE)
    {
      UIFloatingManager.AddText(name + " " + FloatToString(oldValue, precision) + " - " + FloatToString(newValue, precision), ctx.WorldToUIPosition(
        actor.GetView().textPosition + new Vector3(0, 1f + _debugInfoPadding * 1f, 0)), UIFloatingStyle.COMBAT_DEBUG_ACTOR_INFO);
      _debugInfoPadding++;
    }
  }
  
  private String FloatToString(float value_, int precision)
  {
    // Precision 0 gives the rounded value. Otherwise a comma and one digit are appended: 3.4 with
    // precision 1 gives "3,4".
    return (precision == 0) ? (string.Empty + Mathf.RoundToInt(value_)) : (string.Empty + Mathf.RoundToInt(value_) + "," + Mathf.RoundToInt((10 * precision) * value_) % (10 * precision));
  }
  
	//
	//	INIT/SHUTDOWN
	//
	public override void Start()
  	{
  	// Init runs before base.Start, so handlers and the ability resolver exist once the process
  	// reports started.
  	Init();
    base.Start();
  }

	private void Init()
	{
  	events.OnActorChangedHp += Handle_ActorChangedHp;
    events.OnAttackFinished += Handle_AttackFinished;
  	events.OnActorInjured += Handle_ActorInjured;
  	events.OnActorInjuredByAbility += Handle_ActorInjuredByAbility;
  	events.OnActorKilled += Handle_ActorKilled;
    events.OnActorTurnToEvil += Handle_ActorTurnToEvil;
    events.OnActorTurnBack += Handle_ActorTurnBack;
    events.OnActorAutoAtack += Handle_ActorAutoAtack;
    events.OnActorDied += Handle_ActorDied;
    events.OnActorTargetUnreachable += Handle_ActorTargetUnreachable;
    events.OnActorHitByProjectile += Handle_ActorHitByProjectile;
    events.OnActorPropertyChange[ActorProperty.SPEED] += Handle_ActorSpeedChange;
    events.OnActorPropertyChange[ActorProperty.SHIELD_MAX_HP] += Handle_ActorShieldMaxHpChange;
    events.OnActorPropertyChange[ActorProperty.MAXHP] += Handle_ActorMaxHpChange;
    events.OnActorPropertyChange[ActorProperty.COOLDOWN_REDUCTION] += Handle_ActorCooldownReductionChange;

		// The ability resolver is created only after the event subscriptions.
		_abilityResolver = new AbilityResolver(this);
		_abilityResolver.Start();
		abilityResolver = (IAbilityResolver)_abilityResolver;

    _dungeon.app.unityApplication.OnUpdate100Ms += Handle_Update100Ms;
    _dungeon.app.unityApplication.OnUpdate300Ms += Handle_Update300Ms;
    _dungeon.app.unityApplication.OnUpdate += Handle_Update;
	}

  public override void Terminate()
  {
    // Runs only from Started, so a second Terminate call does nothing.
    if (actionState == ActionState.Started)
    {
	  	Shutdown();
      base.Terminate();
    }
  }

  private void Shutdown()
  {
    // Events are shut down before actors are destroyed, then the ability resolver and actions
    // terminate and the timer subscriptions are removed.
    events.Shutdown();
    _allActors.Get().ForEach(a => {
	  	a.Destroy();
    });

    _abilityResolver.Terminate();
    _actions.ForEach(c => c.Terminate());
    _actions.Clear();
    abilityResolver = null;

    _dungeon.app.unityApplication.OnUpdate100Ms -= Handle_Update100Ms;
    _dungeon.app.unityApplication.OnUpdate300Ms -= Handle_Update300Ms;
    _dungeon.app.unityApplication.OnUpdate -= Handle_Update;
  }

  public void RemoveHeroCadavres()
  {
  	// Iterates over a copy because RemoveActor changes the entity set. Dead actors of hero origin
  	// are removed.
  	List<Actor> list = new List<Actor>(_allActors.Get());
  	list.ForEach(a => {
      if (a.isAlive == false && a.GetState().originTeam == Team.HEROES)
      {
        RemoveActor(a);
      }
  	});
  }

  public void RemoveHeroCadavre(Hero hero)
  {
    List<Actor> list = new List<Actor>(_allActors.Get());
    // Removes only the first actor matching the hero's reference id.
    foreach(Actor a in list)
    {
      if(hero.refId == a.GetState().reference.id)
      {
        RemoveActor(a);
        break;
      }
    }
  }

  public void CollectExperience()
  {
    DungeonStatisticsResolver statisticsResolver = ctx.processes.Get<DungeonStatisticsResolver>();
    DungeonLootResolver lootResolver = ctx.processes.Get<DungeonLootResolver>();
    // Combat xp is split evenly among heroes counted at combat start, and each live hero gets its
    // share scaled by xpRate percent: 300 xp, 3 heroes and xpRate 150 give 150.
    if (statisticsResolver.startAmountHeroInCombat > 0) {
      foreach (Actor hero in _heroes) {
        Actor.State st = hero.GetState();
        statisticsResolver.AddXp(st.reference.id, (lootResolver.amountXpForCombat / statisticsResolver.startAmountHeroInCombat) * st.conf.xpRate / 100f);
      }
    }
  }

  private void CollectKilledActorStatistics(Actor actor)
  {
  	DungeonStatisticsResolver statisticsResolver = ctx.processes.Get<DungeonStatisticsResolver>();
		Actor.State st = actor.GetState();
		ClassMonsterRef monsterRef = (st.reference as ClassMonsterRef);
    // Counts only monster-origin actors whose reference is a ClassMonsterRef.
    if (st.originTeam == Team.MONSTERS && monsterRef != null) 
    {
      statisticsResolver.amountKilledMonstersInDungeon++;
    }
  }
	
	public List<Actor> GetOwnedHeroesSorted()
	{
		// Keeps live heroes that belong to the party and sorts them by slot ignoring sign,
		// matching SlotByActor's negation.
		List<Actor> list = allHeroes.Where(a => ctx.app.coreCtx.heroesInParty.Any(h => h.refId == a.GetState().reference.id)).ToList();
		list.Sort((i, j) => {
			Int32 islot = System.Math.Abs(GetHeroBindedToActor(i).slot);
			Int32 jslot = System.Math.Abs(GetHeroBindedToActor(j).slot);
			return System.Math.Sign(islot - jslot);
		});
		return list;
	}
	
	public Hero GetHeroBindedToActor(Actor actor)
	{
		return ctx.app.coreCtx.heroesInParty.FirstOrDefault(i => i.refId == actor.GetState().reference.id);
	}
}
