/*
 * Runs the Firelord boss combat in two modes, chosen by whether the combat config has a tutorial.
 * In normal mode the combat waits for the boss actor and fetches its four custom abilities. It
 * then races a loop of rounds against the boss's death, where each round from CreateAction is a
 * fire stage followed by a stone stage. In tutorial mode a scripted hero is spawned on the monster
 * side, the heroes are locked during dialogues and a drag-and-drop hint, and a closing dialogue
 * follows the boss's end. A CustomCombatState shared with the stage actions carries the boss
 * handle, abilities and durations between them.
 */
using UnityEngine;

public class Dungeon_FirelordCustomCombat: ActionCreator, DungeonSpawnResolver.ICustomCombat
{
	/// <summary>
	/// Shared state that the stage actions read. Durations and the enrage period are filled in by
	/// the constructor, while the boss actor and ability profiles are filled in once the boss
	/// appears.
	/// </summary>
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;
		public ActorAbilityProfile fireBreath;
		public ActorAbilityProfile stomp;
		public ActorAbilityProfile stoneStageBuff;
		public ActorAbilityProfile stoneStageBuff3;
		public DungeonRoom room;
		public float fireStageDuration;
		public float stoneStageDuration;
		public int stoneStageEnragePeriod;
		
		public SimpleActorHandler boss = new SimpleActorHandler();
	}
	
	public Dungeon_FirelordCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;
		
		_state.combat = stage.GetCfg();
		_state.room = room;
		// Index 0 holds the fire stage length and index 1 the stone stage length, so the config
		// needs at least two entries.
		_state.fireStageDuration = _state.combat.boss.stageDurations[0];
		_state.stoneStageDuration = _state.combat.boss.stageDurations[1];
		// Used as a modulus by every stone stage, so it must be nonzero.
		_state.stoneStageEnragePeriod = _state.combat.boss.enragePeriod;
		
		InitTutorialState();
	}
	
	public GameAction GetPrespawnSequence()
	{
		// In tutorial mode the prespawn also creates and configures the scripted boss fighter.
		if(null != _tutorialState)
		{
			return GetTutorialPrespawn();
		}
		
		var seq = new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, true));
		return seq;
	}
	
	public GameAction GetCombatSequence()
	{
		ActionSequence sequence = new ActionSequence();
		
		DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();
		ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
		
		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
		
		// Fires when an actor with the boss id exists and records it in the shared handle. In
		// normal mode customAbilities needs entries 0–3 in this order: fire breath, stomp, stone
		// buff, stronger stone buff. In tutorial mode only the boss's moving to the visible area
		// is switched off.
		sequence.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, actor => { 
			_state.boss.actor = actor;
			if(null == _tutorialState)
			{
				_state.fireBreath = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[0]);
				_state.stomp = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[1]);
				_state.stoneStageBuff = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
				_state.stoneStageBuff3 = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
			
				//exclude ohhand part from actor AI attacks
				_state.fireBreath.attackProfiles[0].profile.hitProfile.offHand = null;
			}
			else
			{
				actor.GetState().movingToVisibleArea = false;
			}
			
			}));
		
		// Inserted after the boss is known but before prespawn AI is enabled, so the dialogues run
		// while the monsters are still inactive.
		if(null != _tutorialState)
		{
			sequence.Add(GetTutorialCombatSequenceBegin());
		}

		
		sequence.Add(new ActionCall(() => { 
			spawns.EnableAIForRecentPrespawns();
			spawns.ClearRecentPrespawnsList();
		}));
		
		if(null == _tutorialState)
		{
			// The loop has no end of its own; the boss's death wins the race and stops it.
			sequence.Add(new ActionWaitFirst(new ActionLoop(this), new DungeonAction_ActorWaitDeath(_ctx, _state.boss)));
		}
		else
		{
			sequence.Add(new DungeonAction_ActorWaitDeath(_ctx, _state.boss));
			sequence.Add(new ActionCall(() => 
			{
				// Screen.height * 1/3 is integer math evaluated left to right, so a height of 1920
				// gives 640. The boss then turns toward the ground under a point at mid-width, one
				// third up the screen.
				Vector3 srcPos = CombatInputResolver.Screen2Ground3D(new Vector2(Screen.width/2, Screen.height * 1/3));
				_state.boss.actor.GetView().LookAt3DPosition(srcPos);
			}));
		}
		
		sequence.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId));
		
		
		
		
				
		if(null != _tutorialState)
		{
			sequence.Add(GetTutorialCombatSequenceEnd());
		}
		
		return sequence;
	}
	
	public GameAction CreateAction()
	{	
		ActionSequence seq = new ActionSequence();
		
		// Both stages of a round receive the same round number, taken before the increment, so the
		// first round is 0.
		seq.Add(new DungeonAction_FireDemonFireStage(_ctx, _state, _numberSequence));
		seq.Add(new DungeonAction_FireDemonStoneStage(_ctx, _state, _numberSequence));
		
		_numberSequence++;
		
		return seq;
	}
	
	/// <summary>
	/// _tutorialState stays null unless the combat config names a tutorial, and each tutorial
	/// branch in this class tests that null.
	/// </summary>
	private void InitTutorialState()
	{
		//if tutorial in progress
		if(null != _state.combat.tutorial)
		{
			_tutorialState = new Dungeon_TutorialCustomCombat.CustomCombatState();
			_tutorialState.combat = _state.combat;
			_tutorialState.room = _state.room;
			_tutorialState.tutorial = _ctx.app.coreCtx.tutorial;
		}
	}
	
	private GameAction GetTutorialPrespawn()
	{
		// Appends to the general prespawns, so the boss fighter appears after the room's regular
		// monsters.
		var seq = new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, true));
		seq.Add(new ActionCall(() => {
			_tutorialState.bossFighterMod = new ActorModification(ActorProperty.CASTRATE, ActorOperator.ASSIGN, 0f);
			Hero hero = new Hero();
			// Builds the hero from the tutorial's heroForBossCombat config and upgrades its skill
			// tree fully before spawning.
			hero.Configure(_tutorialState.tutorial.GetCfg().heroForBossCombat);
			new SkillsTreeCalculator(hero).FullUpgrade(_ctx.app.coreCtx);
			
			Spawn[] prespawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyPreSpawnsForSpecifiedRoom(_state.room, "Tutorial");
			// Uses the first "Tutorial" prespawn of the room, so at least one must exist.
			_tutorialState.bossFighter.actor = _ctx.processes.Get<ActorsSpawner>().AddHero(hero, prespawns[0]);
			
			Actor.State actorState = _tutorialState.bossFighter.actor.GetState();
			actorState.isControllable = false;
			actorState.underResolverControl = true;
			// Spawned on the monster team, under resolver control and not controllable. It moves
			// to the heroes in GetTutorialCombatSequenceBegin.
			actorState.team = actorState.originTeam = Team.MONSTERS;
			actorState.confMgr.AddModification(_tutorialState.bossFighterMod);
			actorState.confMgr.CommitModifications();
			// A very large auto-attack distance and zero cooldown make it attack at any range
			// without pause.
			actorState.autoAttackDistance = 100000f;
			actorState.autoAttackCooldownSec = 0f;
			// Filters are refreshed after the team and control flags change, and again when the
			// team flips later.
			_ctx.processes.Get<ActorsResolver>().UpdateFilters(_tutorialState.bossFighter.actor);
			
		}));
		
		return seq;
	}
	
	/// <summary>
	/// Runs these steps in order: lock every hero, move the fighter to the heroes with god mode on,
	/// show two dialogues, and select the fighter. It then races the drag-and-drop hint, a finger
	/// pointer and the correct-ability check, unlocks the heroes and waits for the boss to be
	/// injured.
	/// </summary>
	private GameAction GetTutorialCombatSequenceBegin()
	{	
		ActionSequence seq = new ActionSequence();
		seq.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, a=>{ 
				_ctx.processes.Get<ActorsResolver>().TotalLockHero(a);
				Debug.Log(a.GetState().reference.id);
			}));			
		seq.Add(new ActionCall(() => {
			
			Actor.State actorState = _tutorialState.bossFighter.actor.GetState();
			// The fighter joins the heroes only after the other heroes are locked, and its filters
			// are refreshed right after.
			actorState.originTeam = actorState.team = Team.HEROES;
			
			_ctx.processes.Get<ActorsResolver>().UpdateFilters(_tutorialState.bossFighter.actor);
			_ctx.processes.Get<ActorsResolver>().godMode = true;
			
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._8_BOSS_DIALOGUE_1);			
		}));		
		seq.Add(new TutorialAction(_ctx.app, new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
			                            {
				                            closeOnContinueTap = true,
			                            	title = Zenmetor.Localization.Strings.GetString("Tutorial boss fighter cue - title"),
				                            description = Zenmetor.Localization.Strings.GetString("Tutorial boss fighter cue"),
				                            heroRefID = _tutorialState.tutorial.GetCfg().heroForBossCombat.refId,
			                            }));
		
		seq.Add(new ActionCall(() => {
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._9_BOSS_DIALOGUE_2);		
		}));			
		var profileBossPic = new ShowTipAction.Profile(_ctx.app.uiCamera);
		profileBossPic.enableTapToContinue = true;
		profileBossPic.title = Zenmetor.Localization.Strings.GetString("Tutorial Firelord cue - title");
		profileBossPic.description = Zenmetor.Localization.Strings.GetString("Tutorial Firelord cue");
		profileBossPic.portraitTexturePath = App.uiTexturesPath + "Heroes/Firelord";
		seq.Add(new ShowTipAction(_ctx.app, profileBossPic));
		
		seq.Add(new ActionCall(() => {
			// Selecting the fighter makes it the actor the drag-and-drop step works with.
			_ctx.processes.Get<CombatInputResolver>().selectedActor = _tutorialState.bossFighter.actor;
			
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._10_BOSS_AOE);			
		}));
		
		// Whichever of the hint window, the finger and the correct-ability check finishes first
		// ends this step.
		ActionWaitFirst aAoeFinger = new ActionWaitFirst();
		aAoeFinger.Add(new TutorialAction(_ctx.app, new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
			                               {
					                            title = Zenmetor.Localization.Strings.GetString("Tutorial drag&drop description - title"),
					                            description = Zenmetor.Localization.Strings.GetString("Tutorial drag&drop description"),
					           					finishinstantly = true,
		                               	}));
		// The finger starts at the first ability slot on the UI camera and points at the boss,
		// projected through the main 3D camera.
		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(_ctx.app.uiCamera, _ctx.processes.Get<ActorsSpawner>().firstAbilityPosition)
			                               {
				                           		camera3d = _ctx.processes.Get<DungeonCameraController>().mainCamera,
				                           		finishPosHandler = _state.boss,
				                           		autoHide = true,
			                               };
		aAoeFinger.Add(new ActionTutorialFinger(_ctx.app, fingerParams));
		aAoeFinger.Add(new DungeonAction_TutorialBossFighterCorrectStartAbility(_ctx, _tutorialState, _state));			
		seq.Add(aAoeFinger);
		
		seq.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, a=>
			                                          { 
			                                          _ctx.processes.Get<ActorsResolver>().TotalUnLockHero(a);
		                                             }));
		seq.Add(new DungeonAction_ActorWaitInjuring(_ctx, _state.boss, true));
		
		return seq;
	}
	
	/// <summary>
	/// Clears the selection and puts every hero under resolver control so nothing moves. It then
	/// waits 6 seconds and shows the closing boss-fighter dialogue.
	/// </summary>
	private GameAction GetTutorialCombatSequenceEnd()
	{
		ActionSequence seq = new ActionSequence();
		seq.Add(new ActionCall(() => {
			_ctx.processes.Get<CombatInputResolver>().selectedActor = null;
			
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._11_BOSS_DEAD);
		}));
		seq.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, a => 
		                                          { 
			                                          a.GetState().underResolverControl = true;
			                                          a.GetState().isControllable = false;
			                                          _ctx.processes.Get<ActorsResolver>().UpdateFilters(a);
		                                          }));
		seq.Add(new ActionDelaySec(6));
		seq.Add(new TutorialAction(_ctx.app, new TutorialAction.TutorialWindowParams(_ctx.app.uiCamera)
			                            {
				                            closeOnContinueTap = true,
			                            	title = Zenmetor.Localization.Strings.GetString("Tutorial boss fighter cue 2- title"),
				                            description = Zenmetor.Localization.Strings.GetString("Tutorial boss fighter cue 2"),
				                            heroRefID = _tutorialState.tutorial.GetCfg().heroForBossCombat.refId,
			                            }));
		
		return seq;
	}
	
	private DungeonContext _ctx;
	private int _numberSequence;
	private Dungeon_TutorialCustomCombat.CustomCombatState _tutorialState;
	private CustomCombatState _state = new CustomCombatState();
}

/// <summary>
/// Runs one fire phase of the Firelord. If the boss is dead it terminates at once. Otherwise it
/// applies the fire breath cooldown, grants the ability and waits fireStageDuration, then waits for
/// the boss's cast timing before finishing.
/// </summary>
public class DungeonAction_FireDemonFireStage : ActionSequence
{
	private DungeonContext _ctx;
	private Dungeon_FirelordCustomCombat.CustomCombatState _state;
	private Actor _boss;
	
	public DungeonAction_FireDemonFireStage(DungeonContext ctx, Dungeon_FirelordCustomCombat.CustomCombatState state, int number)
	{
		_state = state;
		_ctx = ctx;
	}
	
	public override void Start()
	{
		// Caching the boss here lets Release remove the ability from the same actor it was added
		// to.
		_boss = _state.boss.GetActor();
		if(!_boss.isAlive)
		{
			Terminate();
			return;
		}
		
		ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
		_state.fireBreath.ApplyCoolDown(actorsResolver, _boss);
		actorsResolver.abilityResolver.AddAbility(_state.fireBreath, _boss, false);
		
		Add(new ActionDelaySec(_state.fireStageDuration));
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));
		
		base.Start();
	}
	
	protected override void Release()
	{
		// The ability is removed only if this stage actually started, the boss still lives and the
		// actors resolver is still running.
		if(actionState == ActionState.Started)
		{
			ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
			if(null != _boss && _boss.isAlive && actorsResolver.actionState == ActionState.Started)
			{
				actorsResolver.abilityResolver.RemoveAbility(_state.fireBreath, _boss, false);
			}
		}
		base.Release();
	}
}

/// <summary>
/// Runs one stone phase of the Firelord. It grants stomp, applies the stone buff (the stronger one
/// on enrage rounds) and tints the boss grey. It waits stoneStageDuration plus the cast timing, and
/// Release undoes the buff, tint and stomp.
/// </summary>
public class DungeonAction_FireDemonStoneStage : ActionSequence
{
	private DungeonContext _ctx;
	private Dungeon_FirelordCustomCombat.CustomCombatState _state;
	private int _number;
	private ActorAbilityProfile _stoneStageBuff;
	private Actor _boss;
	
	public DungeonAction_FireDemonStoneStage(DungeonContext ctx, Dungeon_FirelordCustomCombat.CustomCombatState state, int number)
	{
		_state = state;
		_ctx = ctx;
		_number = number;
	}
	
	public override void Start()
	{
		_boss = _state.boss.GetActor();
		if(!_boss.isAlive)
		{
			Terminate();
			return;
		}
		
		ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
		_state.stomp.ApplyCoolDown(actorsResolver, _boss);
		actorsResolver.abilityResolver.AddAbility(_state.stomp, _boss, false);
		
		// With an enrage period of 3, rounds 0 and 1 give 1%3 and 2%3, which are nonzero, so they
		// use the normal buff. Round 2 gives 3%3 = 0 and uses stoneStageBuff3, so every third
		// stone stage is the stronger one.
		_stoneStageBuff = (_number + 1) % _state.stoneStageEnragePeriod == 0 ? _state.stoneStageBuff3 : _state.stoneStageBuff;
		actorsResolver.abilityResolver.ApplyAbility(_stoneStageBuff, _boss);
		// The grey highlight marks the stone phase, and Release sets it back to black.
		_boss.GetView().SetConstantHighlight(new Color(0.3f, 0.3f, 0.3f, 1f), 2);
		
		Add(new ActionDelaySec(_state.stoneStageDuration));
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));
		
		base.Start();
	}
	
	protected override void Release()
	{
		if(actionState == ActionState.Started)
		{
			ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
			if(null != _boss && _boss.isAlive && actorsResolver.actionState == ActionState.Started)
			{
				if(null != _stoneStageBuff)
				{
					actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_boss, _stoneStageBuff);
				}
				_boss.GetView().SetConstantHighlight(Color.black, 2);
				actorsResolver.abilityResolver.RemoveAbility(_state.stomp, _boss, false);
			}
		}
		base.Release();
	}
}
