/*
 * Builds dungeon actors from class references. AddHero and AddMonster call AddActor, which creates
 * the actor and its state through ActorsResolver, computes stats into a MutableActorConf, and
 * fills the hit, approach and immunity profiles. It then places the model at the spawn point, runs
 * hero- or monster-specific setup, attaches FX and applies attack overrides, and stores the conf
 * only at the end. Abilities are added afterwards: hero abilities get an on-screen button under
 * the lazily found abilities anchor, and monster abilities come from a reference list and from XML
 * child elements. Passive abilities of either kind only add buffs to the conf manager and are not
 * registered with the ability resolver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ActorsSpawner : GameProcess
{
    private GameObject _abilitiesAnchor;
    private DungeonContext _ctx;

    internal ActorsSpawner(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public GameObject abilitiesAnchor
    {
        // Searches the scene by name only while nothing is cached, so a missing anchor is searched
        // for again on every read.
        get { return _abilitiesAnchor != null ? _abilitiesAnchor : _abilitiesAnchor = GameObject.Find("AbilitiesAnchor"); }
    }

    public void TeleportBossToSpawnPoint()
    {
        var monsters = _ctx.processes.Get<ActorsResolver>().allMonsters;
        foreach (var monster in monsters)
        {
            // Only monsters bound to a boss spawn move. Rotation is reset to identity before the
            // configured yaw around Y is applied, so the result doesn't depend on the previous
            // facing.
            if (monster.GetState().bossSpawn != null)
            {
                monster.GetView().position = monster.GetState().bossSpawn.GetCfg().location.position;
                monster.GetView().go.transform.rotation = Quaternion.identity;
                monster.GetView().go.transform.Rotate(0f, monster.GetState().bossSpawn.GetCfg().location.rotation, 0f);
            }
        }
    }

    public Vector3 firstAbilityPosition
    {
        // A fixed offset from the anchor; for example, an anchor at (0,0,0) gives (100,-100,-45).
        get { return abilitiesAnchor.transform.position + new Vector3(100, -100, -45); }
    }

    bool IsIntroFirstHero(ClassRef reference)
    {
        // True only during the tutorial intro, and only for the hero whose id the tutorial config
        // names as the first hero.
        return (_ctx.app.coreCtx.isTutorialIntro && _ctx.app.coreCtx.tutorial.GetCfg().heroFirstId == reference.id);
    }

    public string GetModelPrefabName(ClassRef reference)
    {
        string prefabName = reference.modelPrefabName;

        // The intro hero loads a separate model; for example, a prefab name "model" becomes
        // "model_intro".
        if (IsIntroFirstHero(reference))
        {
            prefabName += "_intro";
        }

        return prefabName;
    }

    private GameObject InstantiateActor(Spawn spawn, ClassRef reference)
    {
        // The prefab path is the characters folder plus the possibly intro-suffixed name. The
        // model is placed at the spawn position with no rotation, then scaled uniformly and turned
        // by the spawn's yaw.
        GameObject model = GameObjectCache.Instantiate(AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + GetModelPrefabName(reference)), spawn.GetCfg().location.position, Quaternion.identity);

        model.transform.localScale = new Vector3(reference.scale, reference.scale, reference.scale);

        model.transform.Rotate(0f, spawn.GetCfg().location.rotation, 0f);

        return model;
    }

    private void InitHitProfile(Actor.State state, ClassRef reference)
    {
        ActorHitProfile hitProfile = state.hitProfile;

        // Both hands share the class's sounds and damage type; only the animations differ.
        hitProfile.mainHand = new ActorHitOneHandProfile();
        hitProfile.mainHand.animProfile = new ActorAnimationProfile() { animationName = reference.mainHandAnimation };
        hitProfile.mainHand.critAnimProfile = new ActorAnimationProfile() { animationName = reference.critAnimation };
        hitProfile.mainHand.hitSoundId = reference.hitSoundId;
        hitProfile.mainHand.attackSoundId = reference.attackSoundId;
        hitProfile.mainHand.mainDamageType = reference.damageType;

        // An off-hand profile exists only when at least one off-hand animation name is non-empty,
        // and either of its animations may still be unset.
        if (0 < reference.offHandAnimation.Length || 0 < reference.offHandCritAnimation.Length)
        {
            hitProfile.offHand = new ActorHitOneHandProfile();

            if (0 < reference.offHandAnimation.Length)
                hitProfile.offHand.animProfile = new ActorAnimationProfile() { animationName = reference.offHandAnimation };

            if (0 < reference.offHandCritAnimation.Length)
                hitProfile.offHand.critAnimProfile = new ActorAnimationProfile() { animationName = reference.offHandCritAnimation };

            hitProfile.offHand.hitSoundId = reference.hitSoundId;
            hitProfile.offHand.attackSoundId = reference.attackSoundId;
            hitProfile.offHand.mainDamageType = reference.damageType;
        }

        // The second attack slot starts from the first slot's profile. OverrideAttack later
        // replaces either slot with a newly built copy rather than editing it.
        state.hitProfile2 = state.hitProfile;
    }

    private void InitApproachProfile(Actor.State state, ClassRef reference)
    {
        ActorApproachProfile approachProfile = state.approachProfile;

        approachProfile.attackDistance = reference.attackDistance;

        // Same pattern as hitProfile2: the second approach profile starts from the first.
        state.approachProfile2 = state.approachProfile;
    }

    private void ConfigurateRangeAttack(Actor actor, float rangeAttackVelocity, GameObject projectilePrefab, int selfGuided)
    {
        // Nothing changes without a projectile prefab. Otherwise the main hand, and the off hand
        // when it exists, get a projectile with the same prefab, speed and guidance flag. This
        // must run after InitHitProfile, which creates the hand profiles.
        if (null != projectilePrefab)
        {
            ActorHitOneHandProfile hitHandProfile = actor.GetState().hitProfile.mainHand;
            hitHandProfile.projectile = new ActorProjectileProfile
            {
                prefab = projectilePrefab,
                velocity = rangeAttackVelocity,
                selfGuided = selfGuided
            };

            if (actor.GetState().hitProfile.offHand != null)
            {
                ActorHitOneHandProfile hitHandProfile2 = actor.GetState().hitProfile.offHand;
                hitHandProfile2.projectile = new ActorProjectileProfile
                {
                    prefab = projectilePrefab,
                    velocity = rangeAttackVelocity,
                    selfGuided = selfGuided
                };
            }
        }
    }

    private void ConfigurateMonster(Actor actor, ClassMonsterRef reference, MutableActorConf conf)
    {
        // Dispersion is stored in hundredths; for example, 25 becomes 0.25 for both hands.
        conf.dispersion = reference.dispersion / 100f;
        conf.dispersionOffHand = reference.dispersion / 100f;
        ConfigurateRangeAttack(actor, reference.rangeAttackVelocity, DungeonUtils.LoadFXPrefab(reference.rangeAttackPrefabName), reference.prjSelfGuided);

        SetMonsterView(reference, actor);
        SetAggroListConf(actor, reference.aggroList);
        SetChangePositionConf(actor, reference);
        
        // This is set before AddActor calls OverrideAttack, which keeps this flag when it rebuilds
        // the hit profile.
        actor.GetState().hitProfile.blockAbilityCast = 1;
    }
    
    private void SetAggroListConf(Actor actor, System.Xml.XmlElement aggroListInfo)
    {
        if (aggroListInfo == null)
            return;
        
        // Probabilities are rolled once per spawned actor, so two monsters of the same class can
        // get different aggro settings.
        bool lockInOnTarget = RandomUtils.RaffleOff(ActorXmlHelper.LockInOnTargetProbability(aggroListInfo));
        bool randomTarget = ActorXmlHelper.RandomTarget(aggroListInfo);
        
        var preferTargets = new List<string>();
        
        {
            var t = ActorXmlHelper.PreferTargets(aggroListInfo);
            
            if (t != null)
                foreach (var target in t)
                    if (RandomUtils.RaffleOff(target.Value))
                        preferTargets.Add(target.Key);
        }
        
        // When nothing was rolled or enabled, no conf object is created and aggroListConf is left
        // as it was. An empty preferred list is stored as null.
        if (lockInOnTarget || 0 < preferTargets.Count || randomTarget)
        {
            actor.GetState().aggroListConf = new Actor.State.AggroListConf
            {
                lookInOnTarget = lockInOnTarget,
            
                preferTargets = 0 < preferTargets.Count ? preferTargets : null,
                
                randomTarget = randomTarget,
            };
        }
    }
    
    private void SetChangePositionConf(Actor actor, ClassMonsterRef reference)
    {
        // The parsed conf is cached on the class reference, so the XML is parsed once and every
        // later actor of that class gets the same object.
        if (reference.changePositionConf == null && reference.changePosition != null)
            reference.changePositionConf = ActorXmlHelper.GetChangePositionConf(reference.changePosition);
        
        actor.GetState().changePositionConf = reference.changePositionConf;
    }

    private void SetImmuneProperties(Actor.State state, System.Xml.XmlElement immune)
    {
        if (immune == null)
            return;

        // Flags are only set, never cleared here, and immunity types not listed in the switch are
        // ignored.
        foreach (System.Xml.XmlElement element in immune.ChildNodes)
        {
            ActorImmuneType type = ActorXmlHelper.ImmuneType(element);

            switch (type)
            {
                case ActorImmuneType.STUN:
                    state.immunity.forStun = true;
                    break;
                case ActorImmuneType.FEAR:
                    state.immunity.forFear = true;
                    break;
                case ActorImmuneType.TURN_TO_EVIL:
                    state.immunity.forTurnToEvil = true;
                    break;
                case ActorImmuneType.KNOCKBACK:
                    state.immunity.forKnockBack = true;
                    break;
                case ActorImmuneType.TAUNT:
                    state.immunity.forTaunt = true;
                    break;
                case ActorImmuneType.REVIVE:
                    state.immunity.forRevive = true;
                    break;
            }
        }
    }

    private void ConfigurateHero(Actor actor, ClassHeroRef reference, MutableActorConf conf)
    {
        // The items include defaults for this hero. Their extra models are attached as hero models
        // before item stats and effects are applied.
        var items = ActorViewHelper.GetItemsWithDefaults(reference.id, _ctx.app.coreCtx);

        var extraModels = ActorViewHelper.GetExtraModels(items);

        AddExtraModels(actor, extraModels, false);

        items.ForEach(i =>
        {
            var itemRef = i.GetReference();
            if (itemRef != null)
            {
                // A projectile item turns the attack into a self-guided ranged attack, using the
                // item's speed and FX.
                var projectileItemRef = itemRef as ProjectileItemRef;

                if (projectileItemRef != null)
                {
                    // добавляем лучный выстрел
                    ConfigurateRangeAttack(
                        actor,
                        projectileItemRef.projectileVelocity,
                        DungeonUtils.LoadFXPrefab(projectileItemRef.projectileFx),
                        true ? 1 : 0
                    );
                }

                // Item stats go into the same conf that AddActor stores on the state at the end.
                ActorConfCalculator.InitConfByItem(itemRef, i, conf, _ctx.app.coreCtx);
                AddItemEffect(actor, i.GetItemEffect(), i.slot);
            }
        });
    }

    /// <summary>
    /// Replaces the given profiles with copies overridden by the attack's XML parameters; a null
    /// attack leaves both untouched.
    /// </summary>
    void OverrideAttack(AttackRef attakReference, ref ActorApproachProfile approachProfile, ref ActorHitProfile hitProfile)
    {
        if (attakReference != null)
        {
            var attack = AbilityXmlHelper.Attack(attakReference.paramsAbility);
            var attackProfile = AbilityXmlHelper.AttackProfile(attack, attakReference, attakReference.effects);

            if (attackProfile.approachProfile != null)
                approachProfile = new ActorApproachProfile(approachProfile).Override(attackProfile.approachProfile);

            if (attackProfile.hitProfile != null)
            {
                // These three flags are saved and restored so the attack definition can't change
                // them; for example, a monster's blockAbilityCast of 1 survives the override.
                int blockAbilityCast = hitProfile.blockAbilityCast;
                int alwaysHit = hitProfile.alwaysHit;
                int alwaysCrit = hitProfile.alwaysCrit;

                hitProfile = new ActorHitProfile(hitProfile).Override(attackProfile.hitProfile);

                hitProfile.blockAbilityCast = blockAbilityCast;
                hitProfile.alwaysHit = alwaysHit;
                hitProfile.alwaysCrit = alwaysCrit;
            }
        }
    }

    void OverrideAttack(Actor actor, ClassRef reference)
    {
        var state = actor.GetState();

        // An empty id means no override for that slot. Slot 1 rewrites the primary profiles, and
        // slot 2 rewrites the secondary ones.
        var attack1Ref = reference.attackId1.Length != 0 ? Reference.Find<AttackRef>(reference.attackId1) : null;
        var attack2Ref = reference.attackId2.Length != 0 ? Reference.Find<AttackRef>(reference.attackId2) : null;

        OverrideAttack(attack1Ref, ref state.approachProfile, ref state.hitProfile);
        OverrideAttack(attack2Ref, ref state.approachProfile2, ref state.hitProfile2);
    }

    private Actor AddActor(Spawn spawn, Team team, ClassRef reference)
    {
        // A null class reference yields a null actor.
        if (null == reference)
            return null;

        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        Actor actor = actorsResolver.CreateActor();

        Actor.State state = new Actor.State(actorsResolver, actor);
        
        actor.Add(state);

        MutableActorConf conf = new MutableActorConf();

        // Heroes get a stat tier from party level: with integer values, party level 7 and a step
        // of 3 give 1 + 7 / 3 = 3. Monsters are scaled by the current battle's damage and HP
        // multipliers instead. Either call replaces the conf created just above.
        if (team == Team.HEROES)
            ActorConfCalculator.InitHeroConfByReference(reference, 1 + _ctx.app.coreCtx.partyLevel / _ctx.app.conf.player.levelUpHeroStatesEachLevel, out conf);
        else
            ActorConfCalculator.InitMonsterConfByReference(
                reference,
                _ctx.currentBattle.battleRef.diffMobScaleDMG,
                _ctx.currentBattle.battleRef.diffMobScaleHP,
                out conf);

        state.healer = reference.healer;
        state.autoAttackCooldownSec = reference.autoAttackCooldown;
        state.autoAttackDistance = reference.autoAttackDistance;
        state.targets = reference.targets;
        state.reference = reference;

        state.team = state.originTeam = team;

        // The obstacle uses the spawn's ground-plane coordinates, x and z, with the class's agent
        // size.
        state.obstacle = new ObstaclePS(new Vector2(spawn.GetCfg().location.position.x, spawn.GetCfg().location.position.z), reference.agentSize);

        SetImmuneProperties(state, reference.immune);
        InitHitProfile(state, reference);
        InitApproachProfile(state, reference);

        if (team == Team.HEROES)
            state.isControllable = true;

        // The model must be registered before the class-specific setup below, which works through
        // actor.GetView().
        actorsResolver.AddActor(actor, InstantiateActor(spawn, reference));

        if (reference is ClassMonsterRef)
            ConfigurateMonster(actor, reference as ClassMonsterRef, conf);
        else
            ConfigurateHero(actor, reference as ClassHeroRef, conf);

        // Check and add adornments
        SetFXs(reference, actor);

        // Attack overrides run after range attacks and monster flags are set, so the override
        // copies start from the finished profiles.
        OverrideAttack(actor, reference);

        // Mesh setup is refreshed once every extra model and FX is attached.
        actor.GetView().UpdateMeshSetup();

        // The conf is stored only after items and class setup have finished adding to it.
        state.confMgr.conf = conf;

        return actor;
    }

    private bool AddPassiveEffect(Actor actor, AbilityRef reference, ActorAbilityProfile ability)
    {
        // Passive abilities only add their buff modifications to the conf manager. A true result
        // tells the caller to skip registration with the ability resolver.
        if (reference.passive)
        {
            if (ability.passiveBuff != null)
                ability.passiveBuff.ForEach(m => actor.GetState().confMgr.AddModification(m));

            return true;
        }

        return false;
    }

    public ActorAbilityProfile AddMonsterAbility(Actor actor, AbilityMonsterRef reference)
    {
        // A missing reference returns null; passive abilities get their buffs through
        // AddPassiveEffect.
        if (reference == null)
            return null;

        var ability = ActorAbilityProfile.CreateInstance(reference);

        // Non-passive monster abilities are registered with the resolver and auto-cast, with
        // skipFirstCast taken from the reference.
        if (!AddPassiveEffect(actor, reference, ability))
        {
            _ctx.processes.Get<ActorsResolver>().abilityResolver.AddAbility(ability, actor, reference.forCustomBehaviour);
            ability.skipFirstCast = reference.skipFirstCast;
            ability.autoCast = true;
        }

        return ability;
    }

    public void AddHeroAbility(Actor actor, string abilityId)
    {
        // An unknown id adds nothing.
        AbilityHeroRef reference = Reference.Find<AbilityHeroRef>(abilityId);

        if (reference != null)
        {
            ActorAbilityProfile ability = ActorAbilityProfile.CreateInstance(reference);

            if (!AddPassiveEffect(actor, reference, ability))
            {
                // The button is enlarged by uiScale (30%) and scaled by the quality setting's
                // combat UI scale. The gap between buttons is 30% of the enlarged width.
                float heroSkillUIScale = _ctx.app.quality.CombatUIScale;

                float uiScale = 0.3f;

                AbilityButton abilityButton = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AbilityButton").GetComponent<AbilityButton>();
                abilityButton.SetSize(abilityButton.Size() * (1 + uiScale));
                abilityButton.transform.localScale = new Vector3(heroSkillUIScale, heroSkillUIScale, 1f);

                float buttonsSize = abilityButton.Size().x;
                float space = buttonsSize * uiScale;

                abilityButton.transform.parent = abilitiesAnchor.transform;
                // Buttons are laid out left to right by slot. With a width of 100 the gap is 30,
                // so slot 1 sits at x = 30 + 50 = 80 and slot 2 at 80 + 130 = 210; y is one gap
                // plus half the height below the anchor.
                abilityButton.transform.localPosition = new Vector3(space + buttonsSize / 2 + (reference.slot - 1) * (buttonsSize + space), -space - abilityButton.Size().y / 2, 70);

                abilityButton.SetAbility(reference.iconPrefabName, reference.draggable);
                // The new button is tied to the actor by its integer id and starts hidden, and
                // unlike monster abilities the hero ability has autoCast cleared.
                abilityButton.id = actor.idInt;
                abilityButton.visible = false;

                ability.uiButton = abilityButton;
                ability.autoCast = false;

                // pre activation of the button
                foreach (PackedSprite sprite in abilityButton.GetComponentsInChildren<PackedSprite>())
                {
                    // Every child sprite keeps its colour but is set to half opacity.
                    Color color = sprite.Color;
                    color.a = 0.5f;
                    sprite.Color = color;
                }

                _ctx.processes.Get<ActorsResolver>().abilityResolver.AddAbility(ability, actor, false);
            }
        }
    }

    private void AddItemEffect(Actor actor, ActorItemEffectProfile effectProfile, ItemSlot slot)
    {
        // Items without an effect profile are skipped; otherwise the effect is applied for the
        // item's slot.
        if (effectProfile != null)
        {
            effectProfile.Apply(actor, _ctx.processes.Get<ActorsResolver>(), slot);
        }
    }

    private void AddExtraModels(Actor actor, List<ExtraModelData> extraModels, bool forMonster)
    {
        foreach (var model in extraModels)
        {
            // Each prefab is looked up through the hero or monster path chosen by forMonster, then
            // attached at its dummy together with its VFX reference.
            var prefab = ActorViewHelper.GetModelPrefab(model.prefabName, forMonster);
            actor.GetView().SetModel(prefab, model.dummyType, model.vfxRef);
        }
    }

    public Actor AddHero(Hero hero, Spawn spawnPoint)
    {
        Actor heroActor = AddActor(spawnPoint, Team.HEROES, Reference.Find<ClassHeroRef>(hero.refId));
        // Abilities are added by id after the actor exists, in the order the hero lists them.
        hero.abilities_v2.ForEach(id => AddHeroAbility(heroActor, id));

        return heroActor;
    }

    public Actor ResurrectHero(Hero hero)
    {
        DungeonEventsResolver dungeonsEventsResolver = _ctx.processes.Get<DungeonEventsResolver>();

        // Resurrection runs only when neither the resurrect flag nor the fail flag of the dungeon
        // events is set; otherwise null is returned.
        if (!dungeonsEventsResolver.isRessurect && !dungeonsEventsResolver.isFail)
        {
            var spawnPoints = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();
            // The cadaver is removed before the new actor is spawned at the first point of the
            // current room's resurrection formation.
            _ctx.processes.Get<ActorsResolver>().RemoveHeroCadavre(hero);
            Actor heroActor = AddHero(hero, spawnPoints[0]);
            // The new hero starts with a resurrect stun that plays idle1 for 3 seconds. It also
            // begins hidden underground, ignored by aggro lists and flagged to move into the
            // visible area.
            heroActor.GetState().stunProfile = new ActorStunProfile() { rate = 1f, type = ActorStunProfile.Type.RESURRECT, animProfile = new ActorAnimationProfile() { animationName = "idle1", time = 3f } };
            heroActor.GetView().HideUnderGround(true);
            heroActor.GetState().invisibleForAggroList = true;
            heroActor.GetState().movingToVisibleArea = true;
            return heroActor;
        }

        return null;
    }

    private void SetFXs(ClassRef reference, Actor actor)
    {
        foreach (var fx in reference.FXsParsed)
        {
            // load FX effect from FX path
            GameObject instance = DungeonUtils.LoadFXPrefab(fx.prefabName);

            // Each parsed FX prefab is attached to the view at its dummy.
            actor.GetView().AddVFX(instance, fx.dummyType);
        }
    }

    // High coupling, but it's a tmp situation, until UI recieve 'monster' abilities view
    private void SetMonsterView(ClassMonsterRef reference, Actor actor)
    {
        AddExtraModels(actor, reference.extraModelsParsed, true);

        // An empty texture name keeps the model's own texture. Renderer.material gives the first
        // skinned renderer its own material instance, so the new texture reaches only this
        // monster.
        if (reference.texture.Length != 0)
        {
            SkinnedMeshRenderer monsterRenderer = actor.GetView().go.GetComponentInChildren<SkinnedMeshRenderer>();

            Texture monsterTexture = _ctx.processes.Get<DungeonSpawnResolver>().CreateTexture(reference.texture);

            monsterRenderer.material.mainTexture = monsterTexture;
        }
    }

    private void AddMonsterAbilities(Actor actor, System.Xml.XmlElement abilities)
    {
        if (abilities == null)
            return;

        foreach (System.Xml.XmlElement el in abilities.ChildNodes)
        {
            // Each child element name maps to a reference id with a monster_ prefix; for example,
            // an element named fireball looks up monster_fireball. Unknown names are skipped.
            AbilityMonsterRef abilityRef = Reference.Find<AbilityMonsterRef>("monster_" + el.Name);

            if (abilityRef != null)
            {
                AbilityMonsterRef abilityMonsterRef = abilityRef;
                
                ActorAbilityProfile ability = AddMonsterAbility(actor, abilityMonsterRef);
                // ability is non-null here, since abilityRef was found.
                ActorXmlHelper.OverrideAbilityAutoCast(ability, el);
            }
        }
    }

    public Actor AddMonster(Spawn spawnPoint, ClassMonsterRef reference, int level)
    {
        Actor monsterObject = AddActor(spawnPoint, Team.MONSTERS, reference);
        
        // Abilities from the reference list are added first, then those declared as XML child
        // elements, and both go through AddMonsterAbility.
        if (reference.abilitiesRef != null)
            reference.abilitiesRef.ForEach(x => AddMonsterAbility(monsterObject, x));
        AddMonsterAbilities(monsterObject, reference.abilities);

        return monsterObject;
    }
}
