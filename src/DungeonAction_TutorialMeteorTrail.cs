/*
 * Tutorial effect that drops meteors along the second hero's path while the hero walks to its
 * target. Start estimates how many meteors fit the travel time. Each update then counts down a
 * randomized delay and spawns one meteor effect near the hero, with a camera shake one second
 * later. This repeats until the count runs out or the hero dies.
 */
using System;
using UnityEngine;

public class DungeonAction_TutorialMeteorTrail: GameAction
{   
    private DungeonContext _ctx;
    
    private Actor _actor;
    
    private Dungeon_TutorialCustomCombat.CustomCombatState _tutorialState;
    
    public DungeonAction_TutorialMeteorTrail(DungeonContext ctx, Dungeon_TutorialCustomCombat.CustomCombatState tutorialState)
    {
        _ctx = ctx;
        _tutorialState = tutorialState;
    }
    
    /// <summary>
    /// Base interval between meteors, in seconds.
    /// </summary>
    private static float PERIOD = 0.65f;
    
    private int _amount;
    private float _delayRest;
    
    private void SpawnMeteor()
    {
        if (_amount > 0)
        {
            // A random point within 1.3 units of the hero on the ground plane, turned into a 3D
            // position by the hero's view.
            Vector2 position2d = _actor.GetState().obstacle.position + 1.3f*UnityEngine.Random.insideUnitCircle;
            _ctx.processes.Get<ActorsResolver>().abilityResolver.StartAction(new ActionSpawnMeteor(DungeonUtils.LoadFXPrefab(_ctx.app.conf.tutorial.meteorFxId), _actor.GetView().GetPositionByPosition2D(position2d)));
            // The next delay is the period plus or minus a sixth, so roughly 0.54 to 0.76 seconds.
            _delayRest = PERIOD + UnityEngine.Random.Range(-PERIOD/6, +PERIOD/6);
            _amount--;
        }
    }
    
    private class ActionSpawnMeteor: ActionAccord
    {
        private Vector3 _position;
        private GameObject _prefab;

        public ActionSpawnMeteor(GameObject prefab, Vector3 position)
        {
            _position = position;
            _prefab = prefab;
        }

        public override void Start()
        {
            Add(new ActorFX(_prefab, _position));
            // The shake waits one second after the effect starts.
            Add(new ActionSequence(new ActionDelaySec(1), new ActionCall(()=>{ CamShaker.ShakeIfExist(0.7f, 0.5f);})));
            base.Start();
        }
    }
    
    
    
    
    private void Handle_Update()
    {
        // Finishing here also happens right after the last meteor, because _amount drops to 0.
        if (!_actor.isAlive || _amount < 1)
        {
            Finish();
            return;
        }
        _delayRest -= Time.deltaTime;
        if (_delayRest <= 0)
        {
            SpawnMeteor();
        }
    }

    public override void Start()
    {
        _actor = _tutorialState.secondHero.actor;
        if (!_actor.isAlive)
        {
            Finish();
            return;
        }
        
        Actor.State state = _actor.GetState();
        float dist = (state.obstacle.position - state.targetPosition).magnitude;
        float speed = state.conf.speed;
        // Travel time divided by the period, floored. For example, distance 10 at speed 4 takes
        // 2.5 s, and 2.5 / 0.65 ≈ 3.85 gives 3 meteors.
        _amount = Mathf.FloorToInt(dist / speed / PERIOD);
        
        // The first meteor comes after half a period.
        _delayRest = PERIOD/2;
        if (_amount > 0)
        {
            base.Start();
            _ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
        }
        else
        {
            Finish();
        }
    }
    
    protected override void Release()
    {
        // The handler is removed only if Start got as far as subscribing; an early Finish in Start
        // never added it.
        if (actionState == ActionState.Started)
        {
            _ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;    
        }
        base.Release();
    }
}
