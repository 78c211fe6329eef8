/*
 * Moves an actor along a computed path until its target is within attack reach, then finishes so
 * the step queued after it can run. Start may wait a short random delay. StartAfterDelay then
 * re-reads the target and finishes at once if the target is already reachable; otherwise it plans
 * a path, takes the first step, subscribes to the per-frame and 100 ms events and applies the
 * approach modifier. Handle_Update steps along _path each frame, while Handle_Update100Ms replans
 * when the target has drifted too far from the path's end point. Every abort caused by a dead
 * actor, a lost target or zero speed pops the attack profile and terminates.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorActionApproach : ActorAction, IActorCastBlock
{
	private Actor _actor;
	private Actor _target;
	private LinkedList<Vertex.Vector> _path;
	private DungeonPathfindingResolver _pfResolver;
	private ActorApproachProfile _profile;
	/// <summary>
	/// This is the point the path leads to: the target's position, or a nearby free spot when that
	/// cell is blocked. Handle_Update100Ms compares it with the target's live position.
	/// </summary>
	private Vector2 _currentTargetPosition = new Vector2();
	/// <summary>
	/// Only the first step turns the view toward the new position; later steps move without
	/// re-aiming it.
	/// </summary>
	private bool firstUpdate = true;
	private string _lastMoveAnimationName = string.Empty;
	private bool _isModified = false;
	
	public ActorActionApproach (ActorsResolver resolver, Actor actor, ActorApproachProfile profile) : base (resolver)
	{
		_profile = profile;
		_actor = actor;
	}
	
	private static List<float> _bufferDelayBeforeStart = new List<float>();
	/// <summary>
	/// These are start delays in seconds for actors that are not controllable.
	/// RandomUtils.GetUniqueElement picks one through the static buffer shared by all instances.
	/// </summary>
	private static float[] _delayBeforeStart = {0, 0.1f, 0.15f, 0.2f, 0.25f, 0.3f};

	/// <summary>
	/// If the target's own cell is a wall or carries weight, this searches the target's obstacle
	/// circle for the nearest free spot that fits the actor's radius. When none is found, the
	/// blocked position is kept and path planning decides.
	/// </summary>
	private void SetCurrentTargetPosition(PSField field)
	{
		Actor.State actorConf = _actor.GetState();
		Actor.State targetConf = _target.GetState();

		_currentTargetPosition = targetConf.obstacle.position;
		
		var vertex = field.VertexByPosition(_currentTargetPosition);
		if (field.IsWall(vertex) || 0 < field.GetWeight(vertex))
		{
			Vector2 temp;
			bool isFound;
			temp = PSContext.FindNearestFreePositionInCircle(targetConf.obstacle.position, 0f, targetConf.obstacle.radius, actorConf.obstacle.radius, field, out isFound);
			if (isFound)
			{
				_currentTargetPosition = temp;
			}
		}
	}
	
	/// <summary>
	/// Plans a path from the actor to _currentTargetPosition on the field that matches the actor's
	/// radius. Dynamic obstacles are added only for a normal approach (a charge passes null lists)
	/// and are cleared again right after GetBestPath, so they don't stay on the field. On failure
	/// the action terminates and OnActorTargetUnreachable fires, and callers must stop when false
	/// comes back.
	/// </summary>
	private bool RecalculatePath()
	{
		Actor.State actorConf = _actor.GetState();
		PSField field = _pfResolver.GetSmallFieldByRadius(actorConf.obstacle.radius);
		
		SetCurrentTargetPosition(field);
		
		List<ObstaclePS> heroObstacles = null;
		List<ObstaclePS> monsterObstacles = null;
		if (!_profile.isCharge)
		{
			_resolver.GetDynamicObstaclesForApproach(_actor, _target, out heroObstacles, out monsterObstacles);
		}
		PSContext.AddDynamic(field, heroObstacles, monsterObstacles, actorConf.obstacle.radius);
		
		bool isValid = PSContext.GetBestPath(out _path, field, _actor.GetState().obstacle.position, _currentTargetPosition);
		
		PSContext.RemoveDynamicAndHardInfo(field);
		
		if (!isValid)
		{
			Terminate();
			LangUtils.InvokeEvent(_resolver.events.OnActorTargetUnreachable, _actor, _target);
			return isValid;
		}
		
		return isValid;
	}

	/// <summary>
	/// Pops the actor's pending attack profile through the resolver. It is called on every abort
	/// caused by death, a lost target or zero speed.
	/// </summary>
	private void PopHitProfile()
	{
		_resolver.PopAttackProfile(_actor, true);
	}

	/// <summary>
	/// Runs either right away from Start or from the delay's OnFinish; cmd is not used and is null
	/// in the first case.
	/// </summary>
	private void StartAfterDelay(GameAction cmd)
	{
		// If the action was finished or terminated while the delay ran, the late callback does
		// nothing.
		if (actionState > ActionState.Started)
		{
			return;
		}

		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			PopHitProfile();
			Terminate();
			return;
		}
		
		// возможно цель как то изменилась
		Actor.State actorConf = _actor.GetState();
		_target = actorConf.target;

		LangUtils.InvokeEvent(_resolver.events.OnAttackStarted, _actor, _target);

		// If the target is already in reach, the action finishes without planning a path or
		// subscribing to updates.
		if (_resolver.IsTargetReachable(_actor, _target, _profile))
		{
			Finish();
			return;
		}
		
		_pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		bool isValid = RecalculatePath();
		if (!isValid)
		{
			return;
		}
		
		// The first step uses a field chosen with movingToVisibleArea, while later steps in
		// Handle_Update use the overload that takes only the radius.
		PSField field = _pfResolver.GetSmallFieldByRadius(actorConf.obstacle.radius, actorConf.movingToVisibleArea);
		List<ObstaclePS> dynamicObstacles = _profile.isCharge ? null : _resolver.GetDynamicObstaclesForApproach(_actor, _target);
		// NextPos returns -1 only after it has already terminated the action and raised
		// OnActorTargetUnreachable, so nothing else is set up.
		int btnPos = NextPos(actorConf, dynamicObstacles, field);
		if (btnPos == -1)
		{
			return;
		}
		
		// приближение
		_resolver.events.OnUpdate += Handle_Update;
		_resolver.events.OnUpdate100Ms += Handle_Update100Ms;
		// The approach modifier is applied only on this path, and Release undoes it only when it
		// was applied here.
		_resolver.Modify(_actor, _profile.forApproach);
		_isModified = true;
		_actor.GetView().PlayAnimation(_lastMoveAnimationName = _resolver.MoveAnimationName(_actor));

		// A charge also attaches a ChargeSatelite effect, and Release removes all of them for the
		// actor.
		if (_profile.isCharge)
		{
			_resolver.abilityResolver.StartSateliteForActor(_actor, new ChargeSatelite(DungeonUtils.LoadFXPrefab("b_charge"), DummyMgr.Type.MIDDLE));
		}
	}
	
	public override void Start ()
	{
		base.Start ();
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			PopHitProfile();
			Terminate();
			return;
		}
		
		// с небольшой задержкой, если не контролируем
		if (!_actor.GetState().isControllable && !_profile.isCharge)
		{
			var action = new ActionDelaySec(RandomUtils.GetUniqueElement(ref _bufferDelayBeforeStart, _delayBeforeStart));
			action.OnFinish += StartAfterDelay;
			action.Start ();
		}
		else 
		{
			// Controllable actors and charges start on this call with no delay.
			StartAfterDelay(null);
		}
	}
	
	/// <summary>
	/// Asks PSContext for the next position along _path toward _currentTargetPosition, using
	/// Time.deltaTime and the actor's speed. A btnPos of -1 means no step could be made, which ends
	/// the approach as unreachable.
	/// </summary>
	private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
	{
		int btnPos = -1;
		Vector2 newPos = PSContext.NextPosWithCorrection(
			Time.deltaTime, 
			_path, 
			_actor.GetState().obstacle.position, 
			_currentTargetPosition, 
			_actor.GetState().conf.speed,
			out btnPos,
			field,
			st.obstacle.radius,
			dynamicObstacles);
		
		if (btnPos == -1)
		{
			Terminate();
			LangUtils.InvokeEvent(_resolver.events.OnActorTargetUnreachable, _actor ,_target);
			return btnPos;
		}
		
		if (firstUpdate)
		{
			_actor.GetView().LookAt2DPosition(newPos);
			firstUpdate = false;
		}
		
		// сдвигаем на новую позицию
		_actor.GetView().MoveTo(newPos);
		return btnPos;
	}
	
	private void Handle_Update()
	{	
		//проверяем состояние
		if (!_actor.isAlive || _actor.GetState().IsTargetLost(_target) || _actor.GetState().conf.speed <= 0)
		{
			PopHitProfile();
			Terminate();
			return;
		}

		Actor.State   actorConf = _actor.GetState();
		
		// Reachability is checked before stepping, so the action finishes on the very frame the
		// target comes into range.
		if (_resolver.IsTargetReachable(_actor, _target, _profile))
		{
			Finish();
			return;
		}
		
		// Dynamic obstacles are fetched again on every frame; a charge passes null and ignores
		// them.
		List<ObstaclePS> dynamicObstacles = _profile.isCharge ? null : _resolver.GetDynamicObstaclesForApproach(_actor, _target);

		PSField field = _pfResolver.GetSmallFieldByRadius(actorConf.obstacle.radius);
		NextPos(actorConf, dynamicObstacles, field);
		
		string animName = _resolver.MoveAnimationName(_actor);
		if (_lastMoveAnimationName != animName)
		{
			_actor.GetView().PlayAnimation(_lastMoveAnimationName = animName);
		}
	}
	
	private void Handle_Update100Ms()
	{
		if (!_actor.isAlive || _actor.GetState().IsTargetLost(_target) || _actor.GetState().conf.speed <= 0)
		{
			PopHitProfile();
			Terminate();
			return;
		}

		// Despite its name, this vector measures how far the target has moved from the path's end
		// point, not the distance to the actor. For example, attackDistance 1 with radii 0.5 and
		// 0.5 gives a threshold of 2, so a drift of 2.5 triggers a replan, while smaller drifts
		// keep the current path.
		Vector2 _heroToTargetVec = _currentTargetPosition - _target.GetState().obstacle.position;
		
		if (_heroToTargetVec.magnitude > _profile.attackDistance + _target.GetState().obstacle.radius + _actor.GetState().obstacle.radius)
		{
			bool isValid = RecalculatePath();
			if (!isValid)
			{
				return;
			}
		}
	}
	
	/// <summary>
	/// Removing handlers that were never added is harmless for C# events, which covers starts that
	/// ended before subscribing.
	/// </summary>
	protected override void Release()
	{
		if (actionState == ActionState.Started)
		{
			_resolver.events.OnUpdate -= Handle_Update;
			_resolver.events.OnUpdate100Ms -= Handle_Update100Ms;
			if (_isModified)
			{
				_resolver.UnModify(_actor, _profile.forApproach);
				_isModified = false;
			}
			
			if (_profile.isCharge)
			{
				_resolver.abilityResolver.RemoveAllSatelites<ChargeSatelite>(_actor);
			}
		}
	}

	/// <summary>
	/// Casts are blocked only while the approach is unfinished and the profile's flag equals 1.
	/// </summary>
	public bool blockAbilityCast
	{
		get
		{
			return actionState < ActionState.Finished && _profile.blockAbilityCast == 1;
		}
	}
}
