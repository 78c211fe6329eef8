/*
 * Tutorial step that waits for the boss-fighter hero to drop an ability close to the boss. While
 * it is active, that hero is selected again whenever nothing is selected. The step ends if that
 * hero is killed, or if either actor is found dead when a drop arrives. When a drop lands within
 * the configured distance of the boss, the step removes the boss-fighter modification, starts the
 * ability at the drop point and finishes. Release unsubscribes the three actor events.
 */
using UnityEngine;

public class DungeonAction_TutorialBossFighterCorrectStartAbility: GameAction
{
    private DungeonContext                          _ctx;
    private Actor                                   _actor;
    private Actor                                   _boss;
    
    private Dungeon_TutorialCustomCombat.CustomCombatState  _tutorialState;
    private Dungeon_FirelordCustomCombat.CustomCombatState  _state;
    
    private CombatInputResolver                     _inputResolver;

    /// <summary>
    /// The distance is stored squared so it can be compared with sqrMagnitude without a square
    /// root; for example, a configured 3 becomes 9.
    /// </summary>
    private float                                   _deltaDropSqr;
    
    public DungeonAction_TutorialBossFighterCorrectStartAbility(DungeonContext ctx, Dungeon_TutorialCustomCombat.CustomCombatState tutorialState, Dungeon_FirelordCustomCombat.CustomCombatState state)
    {
        _ctx = ctx;
        _state = state;
        _tutorialState = tutorialState;
        _inputResolver = _ctx.processes.Get<CombatInputResolver>();
        
        _deltaDropSqr = _tutorialState.tutorial.GetCfg().bossCombatDeltaDropAbility;
        _deltaDropSqr *= _deltaDropSqr;
    }
    
    private void Handle_ActorKilled(Actor target)
    {
        if (target == _actor)
        {
            Finish();
        }
        
    }

    public void Handle_AbilityDrop(Actor actor, ActorAbilityProfile profile , Vector3 position)
    {
        if (!_actor.isAlive || !_boss.isAlive)
        {
            Finish();
            return;
        }
        
        // The drop point is projected onto the ground plane (x, z) to match the 2D obstacle
        // positions.
        Vector2 pos = new Vector2(position.x, position.z);
        
        // Drops farther away are ignored, and the step keeps waiting.
        if ((pos - _boss.GetState().obstacle.position).sqrMagnitude < _deltaDropSqr)
        {
            // The handler unsubscribes before acting, so only the first close drop is handled; the
            // later removal in Release is a no-op for a delegate that is no longer attached.
            _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop -= Handle_AbilityDrop;
            // The modification is removed and then committed, so the change takes effect on the
            // hero's configuration.
            _actor.GetState().confMgr.RemoveModification(_tutorialState.bossFighterMod);
            _actor.GetState().confMgr.CommitModifications();
            
            profile.positionActual = true;
            profile.position = position;
            _ctx.processes.Get<ActorsResolver>().abilityResolver.StartAbility(actor, profile);
            Finish();
        }
    }

    private void Handle_Update()
    {
        // The hero is selected again only when the selection is empty; another selected actor is
        // left alone.
        if (_inputResolver.selectedActor == null)
        {
            _inputResolver.selectedActor = _actor;
        }
    }

    public override void Start()
    {
        _actor = _tutorialState.bossFighter.actor;
        _boss = _state.boss.actor;
        // If either actor is already dead, the step ends at once, with no subscriptions and no
        // base.Start.
        if (!_actor.isAlive || !_boss.isAlive)
        {
            Finish();
            return;
        }
        _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop += Handle_AbilityDrop;
        _ctx.processes.Get<ActorsResolver>().events.OnActorKilled += Handle_ActorKilled;
        _ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
        base.Start();
    }
    
    protected override void Release()
    {
        _ctx.processes.Get<ActorsResolver>().events.OnAbilityDrop -= Handle_AbilityDrop;
        _ctx.processes.Get<ActorsResolver>().events.OnActorKilled -= Handle_ActorKilled;
        _ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
        
        base.Release();
    }
}
