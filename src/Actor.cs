/*
 * Models a game actor as an entity whose behaviour is split across three attachable components: a
 * State holding config, health, target, destination and position-change timers, an Autopilot that
 * chooses and runs one ActorAction at a time, and a View that drives the Unity GameObject,
 * animations, health bar, selection marker and attached item models. The Actor caches each
 * component as it is attached or detached. Autopilot reads and writes State fields such as target,
 * targetPosition and the unreachable flags to pick its next action. View writes its x,z position
 * back into the State's obstacle whenever it moves.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Implements IActorHandler by returning itself and its cached components. The Get and Find
/// variants return the same cached field, so both yield null before the matching component is
/// attached and after it is detached.
/// </summary>
public class Actor : Entity, IActorHandler
{
    // === PUBLIC ===

    public int idInt { get; private set; }

    // === PRIVATE ===

    private View _view;
    /// <summary>
    /// Set and cleared only by the attach and detach handlers. A second component of the same type
    /// replaces the first, and detaching any component of that type clears the field, even if it is
    /// not the cached one.
    /// </summary>
    private State _state;
    private Autopilot _autopilot;

    // === PUBLIC ===

    public Actor(int idInt)
    {
        this.idInt = idInt;
        // For example, idInt 7 gives the id "actor 7"; Autopilot.id returns this same string.
        id = "actor " + this.idInt;
        // Subscribing here means only components attached after construction are cached.
        OnComponentAttach += Handle_ComponentAttach;
        OnComponentDetach += Handle_ComponentDetach;
    }

    public Actor GetActor()
    {
        return this;
    }

    public View GetView()
    {
        return FindView();
    }

    public State GetState()
    {
        return FindState();
    }

    public Autopilot GetAutopilot()
    {
        return FindAutopilot();
    }

    public View FindView()
    {
        return _view;
    }

    public State FindState () 
    {
        return _state;
    }

    public Autopilot FindAutopilot()
    {
        return _autopilot;
    }

    public bool isAlive
    {
        get 
        {
            // An actor counts as alive only with both View and State attached and the State flag
            // set. Detaching either component therefore makes the actor read as dead to
            // Autopilot.ClearState, View.Update and the target-loss checks.
            return _view != null && _state != null && _state.isAlive;
        }
    }

    public override string ToString()
    {
        // The reference id is appended only when alive, because isAlive guarantees State is
        // non-null. A dead or partly built actor prints its id followed by a space.
        return id.ToString() + " " + (isAlive ? FindState().reference.id : string.Empty);
    }	 

    // === PRIVATE ===

    private void Handle_ComponentAttach(EntityComponent component)
    {
        // The type tests run in the order View, State, Autopilot; a component of any other type is
        // ignored.
        if (component is View) 
        {
            _view = component as View;
        }
        else if (component is State) 
        {
            _state = component as State;
        }
        else if (component is Autopilot) 
        {
            _autopilot = component as Autopilot;
        }
    }

    private void Handle_ComponentDetach(EntityComponent component)
    {
        if (component is View) 
        {
            _view = null;
        }
        else if (component is State) 
        {
            _state = null;
        }
        else if (component is Autopilot)
        {
            _autopilot = null;
        }
    }

    // === CLASSES ===

    [Serializable]
    public class State : EntityComponent
    {
        // === PUBLIC ====

        public ActorConfMgr confMgr;

        public float missCoef = 1.0f;

        /// <summary>
        /// Besides feeding Actor.isAlive, clearing this stops Update from advancing the config
        /// manager and the position-change countdown.
        /// </summary>
        public bool isAlive = true; 

        /// <summary>
        /// Queue of pending abilities. Each time Autopilot.TurnToActialState reaches this branch it
        /// takes the first entry and removes it, so the entries run in list order.
        /// </summary>
        public List<ActorAbilityProfile> abilities = new List<ActorAbilityProfile>();

        public bool playRandomAnimation = true;
        public string moveAnimationName = "";
        public string idleAnimationName = "";

        public class Immunity
        {
            public bool forFear = false;
            public bool forStun = false;
            public bool forTurnToEvil = false;
            public bool forKnockBack = false;
            public bool forTaunt = false;
            public bool forDamage = false;
            public bool forRevive = false;
        }

        public Immunity immunity = new Immunity();

        public float autoAttackDistance = float.PositiveInfinity;

        private Actor _target;

        public Vector2 targetPosition;

        /// <summary>
        /// Set when a move is ordered. It is cleared when an ability starts, when an attack
        /// replaces a move, or when idle clears the state. isMoving needs it true together with a
        /// positive speed.
        /// </summary>
        public bool targetPositionActual = false;

        /// <summary>
        /// When set, the next TurnToAttack clears it and picks a wait-for-target-and-time action
        /// instead of attacking, so it affects only one attempt.
        /// </summary>
        public bool isTargetUnreachable = false;

        /// <summary>
        /// When set, the next TurnToMove clears it and picks a timed wait instead of moving, so it
        /// also affects only one attempt.
        /// </summary>
        public bool isTargetPositionUnreachable = false;

        /// <summary>
        /// View.PlayAnimation compares against these names to choose between a cross-fade and a
        /// direct play. They are static but not readonly, so reassigning one changes that check for
        /// every view.
        /// </summary>
        public static string IDLE_ANIMATION_NAME = "idle1";
        public static string IDLE_RANDOM_ANIMATION_NAME = "idle_random1";
        public static string RUN_ANIMATION_NAME = "run";
        public static string WALK_ANIMATION_NAME = "walk";

        public ActorHitProfile hitProfile = new ActorHitProfile();

        /// <summary>
        /// Starts as null unless assigned elsewhere, unlike hitProfile and approachProfile, which
        /// always start with an instance.
        /// </summary>
        public ActorHitProfile hitProfile2;

        public ActorApproachProfile approachProfile = new ActorApproachProfile();

        public ActorApproachProfile approachProfile2;

        /// <summary>
        /// Optional aggro settings. When aggroListConf is null, lockInOnTarget, randomTarget and
        /// isPreferingTarget all return false.
        /// </summary>
        public class AggroListConf
        {
            public List<string> preferTargets = null;
            public bool lookInOnTarget = false;
            public bool randomTarget = false;
        }

        public class ChangePositionConf
        {
            public float period;
            public float rate;
            public ActorApproachProfile.Type type;
            public float hpPart = 1.0f; 

            /// <summary>
            /// The health check runs first, so RandomUtils.RaffleOff(rate) is called only when it
            /// passes. With the default hpPart of 1.0 the health check always holds; for example,
            /// 40 of 100 hp gives 0.4, which is at most 1.0.
            /// </summary>
            public bool Validate(State state)
            {
                return state.partHp <= hpPart && RandomUtils.RaffleOff(rate);
            }
        }

        /// <summary>
        /// A pending stun. Autopilot.TurnToActialState turns it into a stun action and then nulls
        /// it, and it takes priority over queued abilities.
        /// </summary>
        public ActorStunProfile stunProfile;

        public State (ActorsResolver resolver, Actor actor)
        {
            // conf, DPS, hp clamping, partHp and isMoving all read through this manager, so it
            // must exist before any of them is used.
            confMgr = new ActorConfMgr (resolver, actor);
			
			approachProfile.type = ActorApproachProfile.Type.NORMAL;
        }

		public ActorConf conf
		{
			get
			{
				return confMgr.conf;
			}
		}

        public float DPS
        {
            get
            {
                // The four damage values are summed and scaled by aggro as a percentage. For
                // example, aggro 50 with damages 10, 5, 3 and 2 gives 50 * 20 / 100 = 10.
                return conf.aggro * (conf.damage
                    + conf.damageMagic
                    + conf.damageOffHand
                    + conf.damageMagicOffHand) / 100.0f;
            }
        }

        public Actor target
        {
            get
            {
                return _target;
            }
            set
            {
                if (null != value)
                {
                }

                _target = value;
            }
        }

        /// <summary>
        /// True when there is no current target, when the given actor is not the current one, or
        /// when it is dead. For example, passing the current, living target gives false. The alive
        /// check runs only after the argument is known to equal the current target.
        /// </summary>
        public bool IsTargetLost(Actor target)
        {
            return null == this.target || target != this.target || !target.isAlive;
        }

        public bool isTargetLost
        {
            get
            {
                return null == target || !target.isAlive;
            }
        }

        public bool isMoving
        {
            get
            {
                return targetPositionActual && conf.speed > 0;
            }
        }

        /// <summary>
        /// Clears the target only when the given actor is the current one; passing any other actor
        /// leaves the target unchanged.
        /// </summary>
        public void RemoveTarget(Actor actor)
        {
            if (actor == target)
            {
                target = null;
            }
        }

        /// <summary>
        /// Фундамент поглощения здоровья
        /// </summary>
        public float shieldHp { get; set; }

        private float _hp;
        /// <summary>
        /// Clamps the value to the range 0 to conf.maxHP. For example, with maxHP 100, setting 130
        /// stores 100 and setting -5 stores 0.
        /// </summary>
        public float hp
        {
            get
            {
                return _hp;
            }
            set
            {
                _hp = value;
                if (_hp > conf.maxHP)
                    _hp = conf.maxHP;
                if (_hp < 0)
                    _hp = 0;
            }
        }

        public float partHp
        {
            get
            {
                // Health as a fraction of max, for example 25 of 100 gives 0.25.
                // ChangePositionConf.Validate compares this against hpPart.
                return hp / conf.maxHP;
            }
        }

        public bool isTurnedToEvil
        {
            get
            {
                // Computed only from team and originTeam, so to change it, assign team.
                return team != originTeam;
            }
            set
            {
            }
        }
        
        public Team team;
        public Team originTeam;

        public bool autopilotAvailable
        {
            get
            {
                // False while under resolver control, while moving to the visible area, or while
                // changingPositionTime is positive.
                return !underResolverControl && !movingToVisibleArea && !underChangingPosition;
            }
        }

		public void Update()
		{
			// Only a living state advances its config manager and its position-change countdown,
			// so a dead actor's timers freeze.
			if (isAlive)
			{
				confMgr.Update();
				UpdateChangePostion();
			}
		}

        #region PositionChanging

        public void resetTimeBeforeChangingPosition()
        {
            // Reloads the countdown with the configured period; without a changePositionConf this
            // does nothing.
            if (canChangePosition)
                _timeBeforeChangingPosition = changePositionConf.period;
        }

        public bool underChangingPosition
        {
            get
            {
                return changingPositionTime > 0.0f;
            }
        }

        public bool readyChangePosition
        {
            get
            {
                // The countdown field starts at 0, so a newly assigned changePositionConf is ready
                // at once unless it is reset first. For example, after a reset with period 5, the
                // value drops by Time.deltaTime on each Update and turns ready once it reaches 0
                // or less.
                return this.canChangePosition && _timeBeforeChangingPosition <= 0.0f;
            }
        }

        private void UpdateChangePostion()
        {
            // The countdown runs only while above zero, so it can end up at most one frame's delta
            // below zero and then stays there until the next reset.
            if (canChangePosition && _timeBeforeChangingPosition > 0.0f)
                _timeBeforeChangingPosition -= Time.deltaTime;
        }

        #endregion

        #region AggroList

        public bool lockInOnTarget
        {
            get
            {
                return aggroListConf != null && aggroListConf.lookInOnTarget;
            }
        }

        public bool randomTarget
        {
            get
            {
                return aggroListConf != null && aggroListConf.randomTarget;
            }
        }

        public bool canChangePosition
        {
            get
            {
                return null != changePositionConf;
            }
        }

		#endregion

        public bool isPreferingTarget(State stTarget)
        {
            // Matches the candidate's reference id against the preferred list. When a list is set,
            // stTarget and its reference must be non-null.
            return aggroListConf != null && aggroListConf.preferTargets != null && aggroListConf.preferTargets.Contains(stTarget.reference.id);
        }

        private float _timeBeforeChangingPosition;

        /// <summary>
        /// Any positive value makes underChangingPosition true, which also makes autopilotAvailable
        /// false.
        /// </summary>
        public float changingPositionTime;
        public bool movingToVisibleArea;
        public bool movingToTransitionPoint;

        public bool isControllable;
        public bool underControl;
        public bool underResolverControl;
        public bool invisibleForAggroList;

        public AggroListConf aggroListConf;
        public ChangePositionConf changePositionConf;

        public ClassRef reference;

        public Spawn bossSpawn;
        public ObstaclePS obstacle;
        public ActorTargets targets;

        public float autoAttackCooldownSec;

        public bool healer;
    }

    [Serializable]
    public class Autopilot : EntityComponent
    {
        // === PUBLIC ===
        public Actor actor { get; private set; }

        public string id
        {
            get { return actor.id; }
        }

        public Autopilot(Actor actor, ActorsResolver resolver)
        {
            // State must already be attached, because TurnToActialState reads it. Starting with no
            // current action, TurnToActialState always assigns one, falling back to idle, so Start
            // below has an action to start.
            this.actor = actor;

            SetEntity(actor);

            this.resolver = resolver;

            TurnToActialState();

            _currentAction.Start();
        }

        public override void Destroy()
        {
            // Terminates the running action only if it has not yet reached a finished state.
            if (!ActionStopped(_currentAction))
            {
                _currentAction.Terminate();
            }

            base.Destroy();
        }

        // === ACTIONS ===

        public bool canCastAbility
        {
            get
            {
                // Casting is refused when dead, when the current action implements IActorCastBlock
                // and reports blocking, or when conf.castRate is below 1.0. For example, a
                // castRate of 0.5 always blocks casting.
                if (!isAvailable)
                {
                    return false;
                }

                var n = _currentAction as IActorCastBlock;
                if (n != null && n.blockAbilityCast)
                {
                    return false;
                }

                if (1.0f > actor.GetState().conf.castRate)
                {
                    return false;
                }

                return true;
            }
        }

        private void ApplyAbilityImmediately(ActorAbilityProfile ability)
        {
            // Dropping the pending destination keeps TurnToActialState from resuming the old move
            // once the ability ends. A Move2D issued during the ability sets it again.
            actor.GetState().targetPositionActual = false;
            TurnToAbility(ability);
            _currentAction.Start();
        }

        public bool StartAbility(ActorAbilityProfile ability)
        {
            if (!canCastAbility)
            {
                return false;
            }

            // The cast is recorded in the dungeon statistics under the actor and ability reference
            // ids; a refused cast returns earlier and is not recorded.
            resolver.ctx.processes.Get<DungeonStatisticsResolver>().AddAbility(actor.GetState().reference.id, ability.reference.id);

            ApplyAbilityImmediately(ability);

            return true;
        }

        private void TurnToActialState()
        {
            // Chooses the next action by fixed priority: a pending stun, then the first queued
            // ability, then a move, then an attack when there is a target and attackRate is
            // positive. Idle is chosen only if the current action has finished; otherwise the
            // current action is kept. Stun and ability entries are consumed when chosen. This
            // method does not call Start, so callers start the new action.
            var state = actor.GetState();

            if (null != state.stunProfile)
            {
                TurnToStun(state.stunProfile);
                state.stunProfile = null;
            }
            else if (0 != state.abilities.Count)
            {
                TurnToAbility(state.abilities[0]);
                state.abilities.RemoveAt(0);
            }
            else if (state.isMoving)
            {
                TurnToMove(state.targetPosition);
            }
            else if (null != state.target && 0.0f < state.conf.attackRate)
            {
                TurnToAttack(state.target);
            }
            else if (ActionStopped(_currentAction))
            {
                TurnToIdle();
            }
        }

		public void Update()
		{
            if (!isAvailable)
            {
                return;
            }

			var prev = _currentAction;

			// Re-evaluates only when the current action has finished or the actor is idle, so a
			// running attack or move is not interrupted here. For example, while idle with a newly
			// assigned target and attackRate 1, an attack replaces the idle action.
			if (ActionStopped(_currentAction) || InActionState(ActorActionState.IDLE))
			{
                TurnToActialState();
			}

            // The new action is started only if TurnToActialState actually replaced the current
            // one, compared by reference, so an unchanged running action is not restarted.
            if (ReferenceEquals(prev, _currentAction))
            {
                return;
            }
            
            _currentAction.Start();
		}


		#region PlayerActions

        public void Die()
        {
            // Switches to death from any state. After this isAvailable is false, so Update,
            // Attack, Move2D, ForceMove and ability casts all return early, and Stun is ignored.
            TurnToDeath();
            _currentAction.Start();
        }

        public void Stun(ActorStunProfile profile)
        {
            if (!InActionState(ActorActionState.DEATH))
            {
				TurnToStun(profile);
				_currentAction.Start();
			}
		}

        public void Attack(Actor newTarget)
        {
            if (!isAvailable)
            {
                return;
            }

            var state = actor.GetState();

            var prev = _currentAction;

            // A null target only clears the stored target and keeps the running action.
            if (null == newTarget)
            {
                state.target = null;
            }
            else if (InActionState(ActorActionState.IDLE))
            {
                // Attacks from idle without checking attackRate; that check applies only when
                // TurnToActialState chooses an attack.
                TurnToAttack(newTarget);
            }
            else if (InActionState(ActorActionState.MOVE))
            {
                TurnToAttack(newTarget);

                // Dropping the destination keeps TurnToActialState from going back to the
                // interrupted move after the attack.
                state.targetPositionActual = false;
                state.isTargetPositionUnreachable = false;
            }
            else
            {
                // During an attack, ability, stun or force move the target is only stored, and
                // TurnToActialState picks it up once the current action ends.
                state.target = newTarget;
            }

            // TurnToAttack always builds a new action, so Start is skipped only for the null
            // branch and the store-only branch.
            if (ReferenceEquals(prev, _currentAction))
            {
                return;
            }

            _currentAction.Start();
        }

        public void Move(Vector3 pos)
        {
            // Projects a world position onto the ground plane using x and z; for example, (3, 1,
            // 5) becomes (3, 5).
            Move2D(new Vector2(pos.x, pos.z));
        }

        public void Move2D(Vector2 pos)
        {
            if (!isAvailable)
            {
                return;
            }

            var state = actor.GetState();

            // During an ability or stun the destination is only queued in State, and
            // TurnToActialState turns it into a move once that action finishes. In any other live
            // state the move replaces the current action at once, including a running attack.
            if (InActionState(ActorActionState.ABILITY) || InActionState(ActorActionState.STUN))
            {
                state.targetPosition = pos;
                state.targetPositionActual = true;
            }
            else
            {
                TurnToMove(pos);
                _currentAction.Start();
            }
        }

        public void ForceMove(List<Vector2> path)
        {
            if (!isAvailable)
            {
                return;
            }

            // Interrupts any action except after death; the path is passed to the new action as
            // is.
            TurnToForceMove(path);
            _currentAction.Start();
        }

        #endregion

        private ActorsResolver resolver { get; set; }

        public bool InActionState(ActorActionState actionState)
        {
            // Compares the tracked state value, not the action object. It therefore stays true
            // after the action has finished, until a TurnTo method changes it.
            return _action == actionState;
        }

        // === PRIVATE ===

        private ActorAction IdleAction()
        {
            return new ActorActionIdle(resolver, actor);
        }

        private ActorAction AttackAction()
        {
            return new ActorActionAttack(resolver, actor);
        }

        private ActorAction MoveAction()
        {
            return new ActorActionMove(resolver, actor);
        }

        private ActorAction MoveToVisibleAreaAction()
        {
            return new ActorActionMoveToVisibleArea(resolver, actor);
        }

        private ActorAction MoveToTransitionPoint()
        {
            return new ActorActionMoveToTransitionPoint(resolver, actor);
        }

        private ActorAction WaitTimeAction()
        {
            return new ActorActionWaitTime(resolver, actor);
        }

        private ActorAction WaitTargetAndTimeAction()
        {
            return new ActorActionWaitTargetAndTime(resolver, actor);
        }

        private ActorAction ForceMoveAction(List<Vector2> path)
        {
            return new ActorActionForceMove(resolver, actor, path);
        }

        private ActorAction AbilityAction(ActorAbilityProfile ability)
        {
            return new ActorActionAbility (resolver, ability, actor);
        }

        private ActorAction DeathAction()
        {
            return new ActorActionDeath(resolver, actor);
        }

        private ActorAction StunAction(ActorStunProfile profile)
        {
            return new ActorActionStun (resolver, profile, actor);
        }

        private void TurnToDeath()
        {
            CurrentActionStop();

            _action = ActorActionState.DEATH;
            _currentAction = DeathAction();
        }

        private void TurnToStun(ActorStunProfile profile)
        {
            CurrentActionStop();

            _action = ActorActionState.STUN;
            _currentAction = StunAction(profile);
        }

        private void TurnToIdle()
        {
            // ClearState runs here, so going idle forgets any stored target, destination and
            // unreachable flags.
            CurrentActionStop();

            ClearState();

            _action = ActorActionState.IDLE;
            _currentAction = IdleAction();
        }

        private void TurnToAttack(Actor target)
        {
            CurrentActionStop();

            // The target is stored before the action is chosen, so it is kept even when a wait is
            // chosen instead of an attack.
            actor.GetState().target = target;

            _action = ActorActionState.ATTACK;

            if (actor.GetState().isTargetUnreachable)
            {
                actor.GetState().isTargetUnreachable = false;
                _currentAction = WaitTargetAndTimeAction();
            }
            else
            {
                _currentAction = AttackAction();
            }
        }

        private void TurnToMove(Vector2 pos)
        {
            // Order matters here. A pending unreachable-position flag wins and is consumed to make
            // a timed wait; then the visible-area and transition-point flags pick special moves;
            // otherwise a plain move is used. Any earlier target-unreachable flag is cleared as
            // well.
            CurrentActionStop();

            actor.GetState().targetPosition = pos;
            actor.GetState().targetPositionActual = true;
            actor.GetState().isTargetUnreachable = false;
            _action = ActorActionState.MOVE;

            if (actor.GetState().isTargetPositionUnreachable)
            {
                actor.GetState().isTargetPositionUnreachable = false;
                _currentAction = WaitTimeAction();
            }
            else if (actor.GetState().movingToVisibleArea)
            {
                _currentAction = MoveToVisibleAreaAction();
            }
            else if (actor.GetState().movingToTransitionPoint)
            {
                _currentAction = MoveToTransitionPoint();
            }
            else
            {
                _currentAction = MoveAction();
            }
        }

        private void TurnToForceMove(List<Vector2> path)
        {
            CurrentActionStop();

            _action = ActorActionState.FORCE_MOVE;
            _currentAction = ForceMoveAction(path);
        }

        private void TurnToAbility(ActorAbilityProfile ability)
        {
            CurrentActionStop();

            _action = ActorActionState.ABILITY;
            _currentAction = AbilityAction(ability);
        }

        private void CurrentActionStop()
        {
            // Terminates only an action that is still running; a finished action is just replaced.
            if (_currentAction != null && !ActionStopped(_currentAction))
            {
                _currentAction.Terminate();
            }
        }

        private bool ActionStopped(GameAction cmd)
        {
            // An action counts as finished when it is null or when its state is RECEIVED_SUCCESS
            // or any value after it in the enum order.
            return (null == cmd || cmd.actionState >= GameActionState.RECEIVED_SUCCESS);
        }

        private ActorActionState _action;
        private ActorAction _currentAction;

        private bool isAvailable
        {
            get
            {
                return !InActionState(ActorActionState.DEATH);
            }
        }

		private void ClearState()
		{
			// Skipped for a dead actor or for one missing View or State, since isAlive requires
			// both components.
			if (actor.isAlive)
			{
				var state = actor.GetState();
				state.target = null;
				state.targetPositionActual = false;
				state.isTargetPositionUnreachable = false;
				state.isTargetUnreachable = false;
			}
		}
    }

    [Serializable]
    public class View : EntityComponent
    {
        // === PUBLIC ===

        public GameObject go { get; private set; }

        public Actor actor
        {
            get; private set;
        }

        public enum SelectionType
        {
            NONE,
            ALLY,
            NEUTRAL,
            ENEMY,
            SELECTION_TYPES_COUNT
        };

        public Transform transform
        {
            get
            {
                return _mainTransform;
            }
            protected set
            {
                _mainTransform = value;
            }
        }

        public DummyMgr dummies { get; private set; }

        public Vector3 position
        {
            get
            {
                // If reading the transform throws, the origin is returned instead of passing the
                // exception on.
                try
                {
                    return transform.position;
                }
                catch (Exception)
                {
                    return new Vector3(0, 0, 0);
                }
            }
            set
            {
                // Keeps the State's obstacle at the same x,z as the transform; for example,
                // setting (2, 0, 7) places the obstacle at (2, 7). When a State exists, its
                // obstacle must be set.
                transform.position = value;
                if (actor.FindState() != null)
                {
                    actor.GetState().obstacle.position = new Vector2(value.x, value.z);
                }
            }
        }

        public void SetPosition2D(Vector2 position2D)
        {
            // Keeps the current height, so a view hidden underground stays hidden.
            position = GetPositionByPosition2D(position2D);
        }

        public Vector3 textPosition
        {
            get
            {
                // One unit above the head dummy.
                return dummies.headDummy.position + new Vector3(0, 1, 0);
            }
        }

        public void CreateHealthBar(DungeonContext ctx, HealthBar.Type healthBarType)
        {
            // Any existing bar is destroyed first, so calling this again replaces it. Offset and
            // scale are taken from the mesh setup only when the model has one.
            if (_healthBar != null)
            {
                _healthBar.Destroy();
            }

            _healthBar = new HealthBar(ctx, go, healthBarType);

            if (_meshSetup != null)
            {
                _healthBar.SetCharacterOffset(_meshSetup.healthBarOffset);
                _healthBar.SetCharacterScale(_meshSetup.healthBarScale);
            }
        }

        public void CreateHealthBar(DungeonContext ctx)
        {
            CreateHealthBar(ctx, actor.GetState().reference.healthBar);
        }
        public void ForceHealthBar(HealthBar.ForcingMode mode)
        {
            if (_healthBar != null)
            {
                _healthBar.ForceShow(mode);
            }
        }

        public void ForceCollider(bool enabled)
        {
            if (null != _capsuleCollider)
            {
                _capsuleCollider.enabled = enabled;
            }
        }

        public void Update()
        {
            if (null != go)
            {
                if (_healthBar != null)
                {
                    // Keeps the health bar and selection marker in step while alive. Once the
                    // actor is no longer alive, both are destroyed and nulled, so later updates
                    // skip them.
                    if (actor.isAlive)
                    {
                        _healthBar.Update(actor.GetState(), go.transform);
                    }
                    else
                    {
                        _healthBar.Destroy();
                        _healthBar = null;
                    }
                }

                if (null != _selectionObject)
                {
                    if (actor.isAlive)
                    {
                        // The marker sits 0.01 units above the actor position.
                        _selectionObject.transform.position = position + new Vector3(0, 0.01f, 0);
                    }
                    else
                    {
                        UnityUtils.DestroyGameObjectSafely(ref _selectionObject);
                    }
                }
            }
        }

        public void StartBlinkingWithColor(Color color, float time)
        {
            StartBlinkingWithColor(color, time, false);
        }

        public void StartBlinkingWithColor(Color color, float time, bool reverse)
        {
            // Does nothing when the model has no CharacterMeshSetup.
            if (null == _meshSetup)
            {
                return;
            }

            _meshSetup.reverseBlink = reverse;
            _meshSetup.StartBlinkingWithColor(color, time);
        }

        public void SetConstantHighlight(Color color, int idx)
        {
            if (null == _meshSetup)
            {
                return;
            }

            // An idx of 1 selects the first highlight; any other value, such as 0 or 2, selects
            // the second.
            if (1 == idx)
            {
                _meshSetup.SetConstantHighlight(color);
            }
            else
            {
                _meshSetup.SetConstantHighlight2(color);
            }
        }

        public void Bleed()
        {
            // A grey blink lasting 0.15 seconds.
            StartBlinkingWithColor(new Color(0.5f, 0.5f, 0.5f), 0.15f);
        }

        public void Resurrect(float time)
        {
            StartBlinkingWithColor(new Color(1, 1, 1), time);
        }

        public void SetVisibility(bool visibility, bool isActorSelected)
        {
            if (null != go)
            {
                // Toggles every renderer in the hierarchy. The health bar is then hidden when the
                // view is invisible, or, when visible, forced shown only for a selected actor.
                Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in renderers)
                {
                    rend.enabled = visibility;
                }

                if (_healthBar != null)
                {
                    if (visibility)
                    {
                        _healthBar.ForceShow(isActorSelected ? HealthBar.ForcingMode.FORCE_SHOW : HealthBar.ForcingMode.DONT_FORCE);
                    }
                    else
                    {
                        _healthBar.ForceShow(HealthBar.ForcingMode.FORCE_HIDE);
                    }
                }
            }
        }

        private bool IsIdleAnimation(string animName)
        {
            return animName == State.IDLE_ANIMATION_NAME || animName == State.IDLE_RANDOM_ANIMATION_NAME;
        }

        public bool isAnimationPlaying
        {
            get
            {
                return _animation.isPlaying;
            }
            set { }
        }

        public bool IsAnimationPlaying(string animationName)
        {
            return _animation.IsPlaying(animationName);
        }

        public void PlayAnimation(string animationName)
        {
            PlayAnimation(animationName, 0.3f, false);
        }

        public void PlayAnimation(string animationName, float crossfadeTime)
        {
            PlayAnimation(animationName, crossfadeTime, false);
        }

        public void PlayAnimation(string animationName, bool checkPlaying)
        {
            PlayAnimation(animationName, 0.3f, checkPlaying);
        }

	    public float GetAnimationTime(string animatioName)
	    {
		    return _animation[animatioName].length;
	    }

        public void StopAnimation()
        {
            _animation.Stop();
        }

        public void PlayAnimation(string animationName, float crossfadeTime, bool checkPlaying)
        {
            // With checkPlaying set, a clip that is already playing is not restarted, and
            // _lastAnimation stays unchanged.
            if (checkPlaying && _animation.IsPlaying(animationName))
            {
                return;
            }

            // Cross-fades only on the listed moves between idle, walk and run: idle to walk or
            // run, walk to run, walk or run to idle, and the plain idle to random idle. Every
            // other change plays directly; for example, run to walk and random idle to plain idle
            // are not listed.
            if (IsIdleAnimation(_lastAnimation) && animationName == State.WALK_ANIMATION_NAME ||
                IsIdleAnimation(_lastAnimation) && animationName == State.RUN_ANIMATION_NAME ||
                _lastAnimation == State.WALK_ANIMATION_NAME && animationName == State.RUN_ANIMATION_NAME ||
                _lastAnimation == State.WALK_ANIMATION_NAME && IsIdleAnimation(animationName) ||
                _lastAnimation == State.RUN_ANIMATION_NAME && IsIdleAnimation(animationName) ||
                _lastAnimation == State.IDLE_ANIMATION_NAME && animationName == State.IDLE_RANDOM_ANIMATION_NAME)
            {
                _animation.CrossFade(animationName, crossfadeTime);
            }
            else
            {
                _animation.Play(animationName);
            }

            _lastAnimation = animationName;
        }

        public void HideUnderGround(bool hide)
        {
            // Moves the view down by UNDER_GROUND_DELTA when it is first hidden and back up when
            // it is unhidden. Repeated calls with the same value change nothing, so the offset is
            // applied only once. Because the position setter is used, the obstacle follows in x,z.
            if (_hiddenUnderGround && !hide)
            {
                position = new Vector3(position.x, position.y + UNDER_GROUND_DELTA, position.z);
            }
            if (!_hiddenUnderGround && hide)
            {
                position = new Vector3(position.x, position.y - UNDER_GROUND_DELTA, position.z);
            }
            _hiddenUnderGround = hide;
        }

        public void SetSelectionType(ActorAlignment alignment)
        {
            // Models without CharacterMeshSetup use the ground selection marker instead: it is
            // hidden for NONE and given a texture per alignment, loaded on each call, with unknown
            // values falling back to neutral.
            if (_meshSetup == null)
            {
                if (null != _selectionObject)
                {
                    _selectionObject.renderer.enabled = (alignment != ActorAlignment.NONE);

                    Texture selectionObjectTexture = null;

                    switch (alignment)
                    {
                        case ActorAlignment.ENEMY:
                            selectionObjectTexture = Resources.Load("Materials/enemy") as Texture;
                            break;
                        case ActorAlignment.FRIEND:
                            selectionObjectTexture = Resources.Load("Materials/ally") as Texture;
                            break;
                        case ActorAlignment.NEUTRAL:
                        default:
                            selectionObjectTexture = Resources.Load("Materials/neutral") as Texture;
                            break;
                    }

                    _selectionObject.renderer.material.SetTexture("_MainTex", selectionObjectTexture);
                }
                return;
            }

            // With a mesh setup, the outline width is 0.04, or 0 for NONE, and every visible
            // alignment also gets a short grey blink.
            _meshSetup.SilhouetteWidth = (alignment == ActorAlignment.NONE) ? 0.0f : 0.04f;

            switch (alignment)
            {
                case ActorAlignment.FRIEND:
                    _meshSetup.SilhouetteColor = new Color(0.44f, 1.0f, 0.44f);
                    _meshSetup.StartBlinkingWithColor(new Color(0.2f, 0.2f, 0.2f), 0.2f);
                    break;
                case ActorAlignment.ENEMY:
                    _meshSetup.SilhouetteColor = new Color(1.0f, 0.44f, 0.44f);
                    _meshSetup.StartBlinkingWithColor(new Color(0.2f, 0.2f, 0.2f), 0.2f);
                    break;
                case ActorAlignment.NEUTRAL:
                    _meshSetup.SilhouetteColor = new Color(0.365f, 0.855f, 1.0f);
                    _meshSetup.StartBlinkingWithColor(new Color(0.2f, 0.2f, 0.2f), 0.2f);
                    break;
                case ActorAlignment.NONE:
                default:
                    _meshSetup.SilhouetteColor = new Color(0.0f, 0.0f, 0.0f);
                    break;
            }
        }

        public void OnFocus(Actor otherActor)
        {

        }

        public void OnTarget(Actor otherActor)
        {
            if (_meshSetup == null)
            {
                return;
            }

            _meshSetup.StartBlinkingWithColor(new Color(0.2f, 0.2f, 0.2f), 0.15f);
        }

        public void SetSelfSelection(ActorAlignment alignment)
        {
            // Reacts only to the NONE to FRIEND and FRIEND to NONE changes, so calling twice with
            // FRIEND applies the highlight once, and other alignments are only stored. Both a
            // health bar and a mesh setup must exist for these transitions.
            if (_selfSelectionType == ActorAlignment.NONE && alignment == ActorAlignment.FRIEND)
            {
                _healthBar.ForceShow(HealthBar.ForcingMode.FORCE_SHOW);
                _meshSetup.SetConstantHighlight(new Color(0.1f, 0.1f, 0.1f));
            }

            if (_selfSelectionType == ActorAlignment.FRIEND && alignment == ActorAlignment.NONE)
            {
                _healthBar.ForceShow(HealthBar.ForcingMode.DONT_FORCE);
                _meshSetup.SetConstantHighlight(new Color(0.0f, 0.0f, 0.0f, 0.0f));
            }

            _selfSelectionType = alignment;
        }

        public virtual void SetMainHandModel(GameObject mainHandPrefab, VFXRef vfxRef)
        {
            SetModel(mainHandPrefab, DummyMgr.Type.MAIN_HAND, vfxRef);
        }

        public virtual void SetOffHandModel(GameObject offHandPrefab, VFXRef vfxRef)
        {
            SetModel(offHandPrefab, DummyMgr.Type.OFF_HAND, vfxRef);
        }

        /// <summary>
        /// An existing item in the slot and its effect go back to the cache first. A null prefab
        /// only clears the slot. The new item gets an effect only when vfxRef is given.
        /// </summary>
        public void SetModel(GameObject prefab, DummyMgr.Type dummyType, VFXRef vfxRef)
        {
            if (_extraModels.ContainsKey(dummyType))
            {
                // An item set earlier without an effect has no entry in _FXsForExtraModels.
                ReturnToCache(_extraModels[dummyType]);
                _extraModels.Remove(dummyType);
                GameObject oldFx;
                if (_FXsForExtraModels.TryGetValue(dummyType, out oldFx))
                {
                    ReturnToCache(oldFx);
                    _FXsForExtraModels.Remove(dummyType);
                }
            }

            if (null != prefab)
            {
                GameObject modelParent = dummies.Get(dummyType).gameObject;

                // The instance is placed under the dummy for this slot, and ReturnToCache later
                // detaches it from that parent before giving it back.
                var model = UnityUtils.InstantiatePrefabAsChildCached(modelParent, prefab, "Item" + dummyType);
                _extraModels[dummyType] = model;

                if (null != vfxRef)
                {
                    // The effect is tracked per slot, so the next SetModel call or Destroy for
                    // that slot returns it to the cache.
                    _FXsForExtraModels[dummyType] = VFX.Add(model.transform, vfxRef);
                }
            }
        }

        public void UpdateMeshSetup()
        {
            if (_meshSetup == null)
            {
                return;
            }

            // Collects the renderers of all attached item models, skipping empty slots, and passes
            // them to the mesh setup's filtered refresh.
            var all = new List<Renderer>();

            foreach (KeyValuePair<DummyMgr.Type, GameObject> pair in _extraModels)
            {
                if (null != pair.Value)
                {
                    all.AddCollection(pair.Value.GetAllRenderers());
                }
            }

            _meshSetup.RefreshWithObjectFilter(all, true);
        }

        public override void Destroy()
        {
            if (_healthBar != null)
            {
                _healthBar.Destroy();
                _healthBar = null;
            }

            UnityUtils.DestroyGameObjectSafely(ref _selectionObject);

            // Item models, their effects and the loose effects are returned to the cache only
            // while the main object exists. The main object then goes through the same cache and
            // go is nulled, so a second call skips this block.
            if (null != go)
            {
                foreach (KeyValuePair<DummyMgr.Type, GameObject> entry in _extraModels)
                {
                    ReturnToCache(entry.Value);
                }
                _extraModels.Clear();

                foreach (KeyValuePair<DummyMgr.Type, GameObject> entry in _FXsForExtraModels)
                {
                    ReturnToCache(entry.Value);
                }
                _FXsForExtraModels.Clear();

                _FXs.ForEach((fxGo) => { ReturnToCache(fxGo); });
                _FXs.Clear();

                GameObjectCache.Destroy(go);
                go = null;
            }

            base.Destroy();
        }

        public void AddVFX(GameObject prefab, DummyMgr.Type dummyType)
        {
            GameObject dummyParent = dummies.Get(dummyType).gameObject;
            // Effects added here are not tied to a slot and are released only in Destroy.
            _FXs.Add(UnityUtils.InstantiatePrefabAsChildCached(dummyParent, prefab, prefab.name));
        }

        public void MoveTo(Vector2 position2D)
        {
            MoveTo(position2D, true);
        }

        public void MoveTo(Vector2 position2D, bool rotate)
        {
            Vector3 newPosition = GetPositionByPosition2D(position2D);

            if (rotate)
            {
                // Turns by at most angularSpeed times deltaTime per call, toward the side given by
                // the sign of the cross product's component along up; for example, a deltaTime of
                // 0.02 caps the turn at 0.05. When that sine squared is at most 0.001, meaning
                // nearly aligned or directly behind, it snaps with LookAt instead. A zero-length
                // move also takes that path, and the distance check in LookAt3DPosition skips it.
                Vector3 cross = newPosition - position;
                Vector3 direct = cross.normalized;

                float angle = Vector3.Angle(transform.forward, direct);
                float sine = Vector3.Dot(Vector3.Cross(transform.forward, direct), transform.up);
                if (sine * sine > 0.001f)
                {
                    angle = Mathf.Min(angle, Time.deltaTime * angularSpeed) * (sine < 0.0f ? -1.0f : 1.0f);
                    RotateAround(angle);
                }
                else
                {
                    LookAt3DPosition(newPosition);
                }
            }

            position = newPosition;
        }

        public void LookAt2DPosition(Vector2 position2D)
        {
            LookAt3DPosition(GetPositionByPosition2D(position2D));
        }

        public void LookAt3DPosition(Vector3 position)
        {
            // Points closer than 0.01 units, a squared distance of 0.0001, are skipped, since
            // looking at its own position gives no direction.
            if ((transform.position - position).sqrMagnitude > 0.0001f)
                transform.LookAt(position);
        }

        public Vector3 GetPositionByPosition2D(Vector2 position2D_)
        {
            return new Vector3(position2D_.x, position.y, position2D_.y);
        }

        public Vector3 GetPositionOnGroundByPosition2D(Vector2 position2D_)
        {
            // Gives the above-ground height: while hidden it adds UNDER_GROUND_DELTA back, so a
            // hidden view at y -100 yields y 0.
            return new Vector3(position2D_.x, _hiddenUnderGround ? (position.y + UNDER_GROUND_DELTA) : position.y, position2D_.y);
        }

        public void RotateAround(float angle)
        {
            transform.RotateAround(transform.up, angle);
        }

        public bool IsThereAnimation(string animationName)
        {
            return null != _animation.GetClip(animationName);
        }

        private void SetAnimationSpeed(string animationName, float logicSpeed)
        {
            if (null != _characterConfiguration && IsThereAnimation(animationName))
            {
                CharacterConfiguration.RunningAnimationBind bindAnimation = _characterConfiguration.RunningAnimationsBinds.Find(i => i.clipName == animationName);
                if (bindAnimation != null)
                {
                    // Playback speed scales linearly with movement speed relative to the bind. For
                    // example, a bind with animationSpeed 1 and logicSpeed 2, at an actual speed
                    // of 3, plays at 1.5. The update is skipped when there is no
                    // CharacterConfiguration, no such clip or no matching bind.
                    _animation[animationName].speed = bindAnimation.animationSpeed * logicSpeed / bindAnimation.logicSpeed;
                }
            }
        }

        public void SetMovingSpeed(float logicSpeed)
        {
            SetAnimationSpeed(State.WALK_ANIMATION_NAME, logicSpeed);
            SetAnimationSpeed(State.RUN_ANIMATION_NAME, logicSpeed);
        }

        public float GetCollisionRadius()
        {
            return _capsuleCollider.radius;
        }

        public Vector2 forward2D
        {
            get { return new Vector2(transform.forward.x, transform.forward.z); }
        } 

        private ActorAlignment _selfSelectionType = ActorAlignment.NONE;

        private string _lastAnimation = string.Empty;
        public bool iconsEnabled = true;

        // === PRIVATE ===

        private const float angularSpeed = 5f * 0.5f;

        private static float UNDER_GROUND_DELTA = 100f; // если что-то не видно - увеличивать это число
        private GameObject _selectionObject = null;

        private static void ReturnToCache(GameObject go)
        {
            // Null entries, such as cleared slots, are skipped. The object is detached from its
            // parent before it is passed to GameObjectCache.Destroy.
            if (null != go)
            {
                go.transform.parent = null;
                GameObjectCache.Destroy(go);
            }
        }

        public View(DungeonContext ctx, Actor actor, GameObject go)
        {
            this.go = go;
            transform = go.transform;

            this.actor = actor;
            // Links the GameObject back to this actor through its ActorIdentifier component.
            UnityUtils.GetComponent<ActorIdentifier>(go).actor = actor;

            dummies = new DummyMgr(transform);

            // Sized by the number of dummy types, since each slot holds at most one model and one
            // effect.
            _extraModels = new Dictionary<DummyMgr.Type, GameObject>((int)(DummyMgr.Type.NUM_DUMMIES));
            _FXsForExtraModels = new Dictionary<DummyMgr.Type, GameObject>((int)(DummyMgr.Type.NUM_DUMMIES));
            _FXs = new List<GameObject>();

            // Mesh setup, configuration and collider are optional and may be null; the methods
            // that use them check for this, except GetCollisionRadius.
            _meshSetup = go.GetComponent<CharacterMeshSetup>();
            _characterConfiguration = go.GetComponent<CharacterConfiguration>();

            _capsuleCollider = go.GetComponent<CapsuleCollider>();

            _animation = go.animation;

            _selectionObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.dungeonPath + "FXs/Common/selection");
            _selectionObject.renderer.enabled = false;

            // Builds the health bar type from the State reference, so the actor's State must
            // already be attached when the view is created.
            CreateHealthBar(ctx);
        }

        private Transform _mainTransform;
        public Vector2 _position2D;
        private CapsuleCollider _capsuleCollider;
        private Dictionary<DummyMgr.Type, GameObject> _extraModels;
        private List<GameObject> _FXs;
        private Dictionary<DummyMgr.Type, GameObject> _FXsForExtraModels;
        private HealthBar _healthBar = null;
        private CharacterMeshSetup _meshSetup = null;
        private CharacterConfiguration _characterConfiguration = null;
        private Animation _animation;
        private bool _hiddenUnderGround = false;

    }
}
