/*
 * Implements DungeonSpawnResolver's custom-combat interface for the tutorial. It returns
 * hand-built action sequences for combat 1 or 2 of stage 1 and stage 4, and null for any other
 * pairing. One CustomCombatState is shared by all steps and filled in as they run: the first and
 * second hero, the current monster, and the second hero's speed modification. The same state is
 * passed to the meteor-trail action. Steps lock and unlock heroes, turn god mode on, show tip
 * windows with a pointing finger, and wait for attacks, kills, movement or ability use.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class Dungeon_TutorialCustomCombat : DungeonSpawnResolver.ICustomCombat
{
    private DungeonContext _ctx;
    
    /// <summary>
    /// Actions built ahead of time hold the handlers from this object, and the actors are put into
    /// those handlers later by earlier steps.
    /// </summary>
    private CustomCombatState _state = new CustomCombatState();
    
    private DungeonSpawnResolver _spawnResolver;
    private CombatInputResolver _inputResolver;
    private ActorsResolver _resolver;

    public Dungeon_TutorialCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;
        _state.stage = stage;
        _state.combat = stage.GetCfg();
        _state.room = room;
        _state.tutorial = _ctx.app.coreCtx.tutorial;
        _spawnResolver = _ctx.processes.Get<DungeonSpawnResolver>();
        _inputResolver = _ctx.processes.Get<CombatInputResolver>();
        _resolver = _ctx.processes.Get<ActorsResolver>();
    }

    public GameAction GetPrespawnSequence()
    {
        // Only stage 1 combat 2 has a custom prespawn, built with the custom flag false.
        if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON && _state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
        {
            return CreatePrespawnStage1Combat2Action(false);
        }

        return null;
    }

    public GameAction GetCombatSequence()
    {
        if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON)
        {
            if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_1)
                return CreateStage1Combat1Action();
            if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
                return CreateStage1Combat2Action();
        }
        else if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_4_DUNGEON)
        {
            if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_1)
                return CreateStage4Combat1Action();
            if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
                return CreateStage4Combat2Action();
        }
        
        return null;
    }
    
    public GameAction CreateStage4Combat1Action()
    {
        // The order is: god mode on and the first monster stored, every hero but the purchased one
        // locked, an attack tip from that hero to the monster, then the others unlocked and the
        // regular combat process run.
        return new ActionSequence(

            new ActionCall(() =>
            {
                _ctx.processes.Get<ActorsResolver>().godMode = true;
                GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._6_BATTLE_1);   
                // This needs at least one monster to exist when the step runs.
                _state.monster.actor = _resolver.allMonsters[0];
            }),
            
            new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, (Actor a) =>
            {
                // Heroes are matched by reference id against the purchased hero; that hero becomes
                // firstHero and is never locked.
                if (a.GetState().reference.id != _state.tutorial.GetCfg().heroPurchased.refId)
                {
                    _ctx.processes.Get<ActorsResolver>().TotalLockHero(a);    
                }
                else
                {
                    // This fills the handler that the tip action below already holds, so the tip
                    // sees this actor once it runs.
                    _state.firstHero.actor = a;
                }
            }),
            
            GetStartAttackTipAction(Strings.GetString("Tutorial second dungeon start - title"), Strings.GetString("Tutorial second dungeon start - tip"), string.Empty, _state.firstHero, _state.monster, false),
            
            new ActionCall(() =>
            {
                GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._5_2_RANGER);
            }),
            
            new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, (Actor a) =>
            {
                if (a.GetState().reference.id != _state.tutorial.GetCfg().heroPurchased.refId)
                {
                    // This unlocks exactly the heroes locked in the earlier step.
                    _ctx.processes.Get<ActorsResolver>().TotalUnLockHero(a);    
                }
                
            }),
            
            _spawnResolver.GenerateProcessCombat(_state.stage, _state.combat)
        );
    }
    
    public GameAction CreateStage4Combat2Action()
    {
        return new ActionSequence(

            new ActionCall(() =>
                {
                    // Unlike combat 1, no hero is locked and no tip is shown; only god mode and
                    // logging come before the regular combat.
                    _ctx.processes.Get<ActorsResolver>().godMode = true;
                    GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._7_BATTLE_2);    
                }),
            _spawnResolver.GenerateProcessCombat(_state.stage, _state.combat)
            

        );
    }
    
    
    
    
    public GameAction CreatePrespawnStage1Combat2Action(bool custom)
    {
        return new ActionSequence(
                _ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(
                    _state.combat, 
                    _state.room, 
                    custom
                )
            );
    }
    
    /// <summary>
    /// Makes the first hero uncontrollable with icons hidden, then spawns a rescue hero configured
    /// from the tutorial at the first spawn of the room's "E" wave. The new hero is made
    /// uncontrollable, set moving into the visible area, and given a fixed speed.
    /// </summary>
    private void SpawnSecondHero()
    {
        ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
        
        _state.firstHero.actor.GetState().isControllable = false;
        _state.firstHero.actor.GetView().iconsEnabled = false;
        
        resolver.UpdateFilters(_state.firstHero.actor);
        
        Hero monk = new Hero();
        monk.Configure(_state.tutorial.GetCfg().heroForRescue);
        
        Spawn[] monkSpawnPoints = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_state.room, "E");
        
        // The room must define at least one such spawn, because index 0 is read directly.
        _state.secondHero.actor = _ctx.processes.Get<ActorsSpawner>().AddHero(monk, monkSpawnPoints[0]);
        
        
        Actor.State monkState = _state.secondHero.actor.GetState();
        
        monkState.isControllable = false;
        monkState.movingToVisibleArea = true;
        _state.secondHero.actor.GetView().iconsEnabled = false;
        
        // ASSIGN sets speed to 12 rather than adding to it; the instance is kept in state so
        // UnlockSecondHero can remove that same object.
        _state.speedModForSecondHero = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 12);
        monkState.confMgr.AddModification(_state.speedModForSecondHero);
    }
    
    private void MoveSecondHero()
    {
        // The destination is the first pre-spawn point tagged "Tutorial" in the room; at least one
        // must exist.
        Spawn[] moveEnableSpawnPoints = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyPreSpawnsForSpecifiedRoom(_state.room, "Tutorial");

        Vector3 location = moveEnableSpawnPoints[0].GetCfg().location.position;
    
        List<Vector2> points = new List<Vector2>();
        points.Add(UnityUtils.CutYAxis(location));
        _state.secondHero.actor.GetAutopilot().ForceMove(points);
        // targetPosition is also set because the meteor trail measures the distance to it to size
        // its meteor count.
        _state.secondHero.actor.GetState().targetPosition = UnityUtils.CutYAxis(location);
    }
    
    private void SetFirstHero()
    {
        // The first hero is looked up among current actors by the tutorial's heroFirstId.
        _state.firstHero.actor = _resolver.ActorByRefId(_ctx.app.coreCtx.tutorial.GetCfg().heroFirstId);
    }
    
    private void TotalLockHero(Actor actor)
    {
        actor.GetState().underResolverControl = true;
        actor.GetView().iconsEnabled = false;
        actor.GetState().isControllable = false;

        _resolver.UpdateFilters(actor);
    }
    
    private void TotalUnLockHero(Actor actor)
    {
        actor.GetState().underResolverControl = false;
        actor.GetView().iconsEnabled = true;
        actor.GetState().isControllable = true;

        _resolver.UpdateFilters(actor);
    }
    
    /// <summary>
    /// Turns god mode on, finds the first hero and puts it under resolver control with icons
    /// hidden.
    /// </summary>
    private void LockFirstHero()
    {
        ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
        resolver.godMode = true;
        SetFirstHero();

        _state.firstHero.actor.GetState().underResolverControl = true;
        _state.firstHero.actor.GetView().iconsEnabled = false;
        
        GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._1_CONTROLS_ATTACK);   
    }
    
    /// <summary>
    /// Ends the walk-in: the second hero is controllable but stays under resolver control, loses
    /// the speed override, and both heroes turn to face each other.
    /// </summary>
    private void UnlockSecondHero()
    {
        Actor.State monkState = _state.secondHero.actor.GetState();
        monkState.movingToVisibleArea = false;
        monkState.underResolverControl = true;
        monkState.isControllable = true;
        
        monkState.confMgr.RemoveModification(_state.speedModForSecondHero);
        
        _state.secondHero.actor.GetView().LookAt2DPosition(_state.firstHero.actor.GetState().obstacle.position);
        _state.firstHero.actor.GetView().LookAt2DPosition(_state.secondHero.actor.GetState().obstacle.position);
        _ctx.processes.Get<ActorsResolver>().UpdateFilters(_state.secondHero.actor);
        
        GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._2_CONTROLS_HEAL);   
    }
    
    /// <summary>
    /// Time is frozen with the first hero selected; the ability step that follows keeps it frozen,
    /// and a later step sets the scale back to 1.
    /// </summary>
    private void SelectFirstHero()
    {
        _state.firstHero.actor.GetView().iconsEnabled = true;
        _ctx.processes.Get<CombatInputResolver>().selectedActor = _state.firstHero.actor;
        Time.timeScale = 0f;
        
        GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._3_CONTROLS_ABILITY);   
    }
    
    /// <summary>
    /// Locks the first hero and hides the pause button, then runs the general prespawn for the next
    /// room with the custom flag. Intro music, the hero's intro animation, the room camera intro
    /// and the FOV blend then play together. The pause button returns once all of them finish.
    /// </summary>
    public GameAction CreateStage1Combat1Action()
    {
        CombatStage combatStage = _ctx.processes.Get<DungeonStagesResolver>().GetNextCombatStage();
        DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
        Camera mainCamera = _ctx.processes.Get<DungeonCameraController>().mainCamera;
        
        //prespawn
        
        ActionSequence mainSequence = new ActionSequence();
        mainSequence.Add( new ActionCall(() =>
        {
            LockFirstHero();
            _ctx.processes.Get<CombatInputResolver>().pauseButtonActive = false;
        }));
            
        mainSequence.Add( new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(combatStage.GetCfg(), flow.GetRoomNextToCurrent(), true)));
        
        ActionAccord intro = new ActionAccord();
        
        intro.Add(new ActionCall(()=>
        {
            _ctx.app.soundManager.PlayMusicByID("BattleIntroMusic");
        }));
        
        //hero intro
        intro.Add(new ActorActionPlayAnimationEntirely(_resolver, _state.firstHero, "intro"));

        //camera animation
        intro.Add(flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.IntroTutorial));

        float startFOV = 46.6f;
        float defaultFOV = 37f;
        float underwaterDuration = 24.7f;
        float blendDuration = 5;
        // The blend rate in FOV per second is (46.6 - 37 + 0.5) / 5 = 2.02, so 46.6 falls to 37 in
        // about 4.75 s, just inside the 5 s window.
        float speed = (startFOV - defaultFOV + 0.5f) / blendDuration;
        
        ActionSequence blend = new ActionSequence();
        blend.Add(new ActionCall(() => { mainCamera.fov = startFOV;}));
        // The start FOV is held for 24.7 - 5 = 19.7 s, so the blend ends near the 24.7 s mark.
        blend.Add(new ActionDelaySec(underwaterDuration - blendDuration));
        blend.Add(new ActionTrigger(()=>
        {
            // The trigger is checked each update until it returns true, and the clamp below keeps
            // the FOV from going under 37.
            if(defaultFOV >= mainCamera.fov)
            {
                return true;
            }
            mainCamera.fov -= speed*Time.deltaTime;
                
            if (defaultFOV > mainCamera.fov)
            {
                mainCamera.fov = defaultFOV;
            }

            return false;
        }));
        
        intro.Add(blend);
        mainSequence.Add(intro);

        mainSequence.Add(new ActionCall(()=>{_ctx.processes.Get<CombatInputResolver>().pauseButtonActive = true;}));
        
        return mainSequence;
    }
    
    /// <summary>
    /// Full first-tutorial script. It shows an attack tip, enables AI and waits out the first wave.
    /// Next the second hero spawns and walks in under a meteor trail, and a heal tip follows. An
    /// optional second wave spawns at half HP, then time freezes for an ability tip. The script
    /// ends by waiting for all kills, showing a closing window and ending the combat.
    /// </summary>
    public GameAction CreateStage1Combat2Action()
    {
        ActionSequence action = new ActionSequence();
        
        action.Add(new ActionWait1Frame());
        
        action.Add(new ActionCall(() =>
        {
            LockFirstHero();
            // This needs at least one monster already spawned.
            _state.monster.actor = _resolver.allMonsters[0];
            _ctx.app.soundManager.PlayMusicByID("BattleMusic");
        }));
        
        action.Add(new ActionCall(() =>
        {
            PlayHavenHandler.Handle_TutorialStart();
        }));
       
        //attack tip - for first continue

        action.Add(GetStartAttackTipAction(Strings.GetString("Tutorial attack tip - title"), Strings.GetString("Tutorial attack tip"), string.Empty, _state.firstHero, _state.monster, false));
        
        //enable AI
        action.Add(new ActionCall(() =>
        {
            // The prespawned monsters' AI is enabled only after the first tip step ends.
            _spawnResolver.EnableAIForRecentPrespawns();
            _spawnResolver.ClearRecentPrespawnsList();

            _state.firstHero.actor.GetState().underResolverControl = false;
        }));
        
        //wait all mobs was killed
        action.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));

        //spawn second hero
        action.Add(new ActionCall(() =>
        {
            SpawnSecondHero();
        }));

        // Two frames pass between spawning the second hero and ordering it to move.
        action.Add(new ActionWait1Frame());
        action.Add(new ActionWait1Frame());
        
        //move second hero
        action.Add(new ActionCall(() =>
        {
            MoveSecondHero(); 
        })); 

        //second hero trail and wait end of motion
        ActionAccord meteor = new ActionAccord();
        // The trail and the wait for the end of motion run together; the trail reads the
        // targetPosition set by MoveSecondHero.
        meteor.Add(new DungeonAction_TutorialMeteorTrail(_ctx, _state));
        meteor.Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _state.secondHero));
        action.Add(meteor);

        //unlock second hero
        action.Add(new ActionCall(() =>
        {
            UnlockSecondHero();
        }));

        //heal tip - for second continue
        action.Add(GetStartAttackTipAction(Strings.GetString("Tutorial heal tip - title"), Strings.GetString("Tutorial heal tip"), _state.tutorial.GetCfg().heroForRescue.refId, _state.secondHero, _state.firstHero, true));
        // The heal tip uses strict targeting, so the second hero must start an attack on the first
        // hero, and then that attack must finish.
        action.Add(new DungeonAction_ActorWaitAttackFinished(_ctx, _state.secondHero));

        //start play
        action.Add(new ActionCall(() =>
        {
            // The second hero is released from resolver control, and the first hero becomes
            // controllable.
            _state.firstHero.actor.GetState().isControllable = true;
            _state.secondHero.actor.GetState().underResolverControl = false;
            _resolver.UpdateFilters(_state.firstHero.actor);
        }));
        
        //generate 2 wave
        CombatStage.Spawn secondWave = _state.combat.customWaves[1];
        // customWaves needs at least two entries; a null second entry skips the wave together with
        // its waits.
        if (secondWave != null)
        {
            // The id of the wave's first monster is used to catch that actor once it spawns.
            string id = DungeonSpawnResolver.GetMonsterId(secondWave.monsterIds[0]);
            action.Add(_spawnResolver.GenerateSpawnSequence(_state.room, secondWave));
            action.Add(new DungeonAction_WaitActorWithId(_ctx, id, (Actor actor) =>
            {
                _state.monster.actor = actor;
                // The caught monster starts at half of its maximum HP.
                actor.GetState().hp = actor.GetState().conf.maxHP/2;
            }));
            action.Add(new DungeonAction_ActorWaitAttackFinished(_ctx, _state.monster));
        }
        

        //select first hero
        action.Add(new ActionCall(()=>
        {
            SelectFirstHero();
        }));

        // The step ends when the first of its four actions finishes: the tip window, the finger,
        // the first hero applying an ability, or the per-update action.
        ActionWaitFirst waitFirst = new ActionWaitFirst();
        waitFirst.Add(new TutorialAction(_ctx.app, new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
        {   
            title = Strings.GetString("Tutorial ability using tip - title"), 
            description = Strings.GetString("Tutorial ability using tip"), 
            heroRefID = string.Empty, 
            finishinstantly = true
        }));
        waitFirst.Add(new ActionTutorialFinger(_ctx.app, new ActionTutorialFinger.Params(_ctx.app.uiCamera, _ctx.processes.Get<ActorsSpawner>().firstAbilityPosition)));
        waitFirst.Add(new DungeonAction_ActorWaitApplyAbility(_ctx, _state.firstHero));
        waitFirst.Add(new ActionCallUpdate(() =>
        {
            // Time is frozen again on every update, and the first hero is reselected if the player
            // picked someone else.
            Time.timeScale = 0;
            if(_state.firstHero.actor != _inputResolver.selectedActor)
            {
                _inputResolver.selectedActor = _state.firstHero.actor;
            }
        }));
        action.Add(waitFirst);

        action.Add(new ActionCall(()=>
        {
            // Normal time returns once the ability step ends, and the second hero's icons are
            // shown again.
            Time.timeScale = 1;
            _state.secondHero.actor.GetView().iconsEnabled = true;
        }));

        action.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));

        action.Add(new TutorialAction(_ctx.app, new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
        {   
            title = Strings.GetString("Tutorial first dungeon finished - title"), 
            description = Strings.GetString("Tutorial first dungeon finished - tip"), 
            heroRefID = _state.tutorial.GetCfg().heroFirstId, 
            closeOnContinueTap = true
        }));
        
        action.Add(new ActionDelaySec(2));
        action.Add(_spawnResolver.GenerateEndOfCombat());
        

        return action;
    }

    /// <summary>
    /// Builds a step that ends on the first of three actions: a tip window, a finger pointing from
    /// one actor toward another in the 3D camera, or the from-actor starting an attack. That attack
    /// must target toActor only when isTargetStrict is set.
    /// </summary>
    private GameAction GetStartAttackTipAction(string title_, string description_, string heroRefId_, SimpleActorHandler fromActor, SimpleActorHandler toActor, bool isTargetStrict)
    {
        ActionWaitFirst action = new ActionWaitFirst();
        TutorialAction.TutorialWindowParams tutorialParams = new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
        {   
            title = title_, 
            description = description_,
            finishinstantly = true,
            autoHide = true
        };
        
        // An empty heroRefId leaves heroRefID at its default.
        if (0 < heroRefId_.Length)
        {
            tutorialParams.heroRefID = heroRefId_;
        }
        action.Add(new TutorialAction(_ctx.app, tutorialParams));
        action.Add(new ActionTutorialFinger(_ctx.app, new ActionTutorialFinger.Params(_ctx.app.uiCamera, fromActor)
        {
            finishPosHandler = toActor, 
            camera3d = _ctx.processes.Get<DungeonCameraController>().mainCamera, 
            autoHide = true
        }));
        
        if (isTargetStrict)
        {
            action.Add(new DungeonAction_ActorWaitAttackStarted(_ctx, fromActor, toActor));    
        }
        else
        {
            action.Add(new DungeonAction_ActorWaitAttackStarted(_ctx, fromActor));    
        }
        
        return action;
    }
    
    /// <summary>
    /// Handlers are created once and keep their identity; steps assign actors into them later, so
    /// actions built earlier still reach those actors.
    /// </summary>
    public class CustomCombatState
    {
        public CombatStage stage;
        public CombatStage.Configuration combat;

        public SimpleActorHandler firstHero = new SimpleActorHandler();
        public SimpleActorHandler secondHero = new SimpleActorHandler();
        
        public SimpleActorHandler monster = new SimpleActorHandler();
        
        public SimpleActorHandler bossFighter = new SimpleActorHandler();
        /// <summary>
        /// This class never assigns this field; the boss-fighter action removes it from that hero.
        /// </summary>
        public ActorModification bossFighterMod;
        public DungeonRoom room;
        
        public Tutorial tutorial;
        
        public ActorModification speedModForSecondHero;
    }
}
