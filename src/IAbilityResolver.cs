using UnityEngine;

/// <summary>
/// Resolver for actor abilities, targets, influences, satellites and AOEs, and the handler for
/// ability button drag, drop and release events.
/// </summary>
public interface IAbilityResolver
{
	// shake actors, parameors for shake are the same as in PositionShaiking data
	void Shake(ActorShakeProfile shakeProfile);

	// Applies dot info to actor
	void Dot(Actor actor, Actor target, ActorDotProfile dotProfile, bool passive);
	
	// checks situation and tries to cast some ability. If no ability was able to be cast => return false
	bool TryAutoCastAbilities(Actor actor);
	
	// performs situation review, if target changed => execute approach to new target
	void CheckChangedTarget(Actor actor, ActorApproachProfile approachProfile);
	
	// tries to change current target to new one
	void TryChangeTarget(Actor actor, ActorApproachProfile approachProfile);
	
	// knockback actor to new position
	void KnockBack(Vector2 center, Actor actor, Actor target, ActorKnockBackProfile profile);
	// turns actor to the back of the field
	void TurnToBack(Actor actor);
	
	// adds ability and backups it, temporarily adds custom abilities for customBehavior
	void AddAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior = false);
	// removes ability from actor
	void RemoveAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior = false);
	
	// Applies ability to actor, note that if ability is passive - it will ne applied anyway
	void ApplyAbility(ActorAbilityProfile ability, Actor actor);
	/// <summary>
	/// Same as the two-argument overload, with an explicit callNumber passed to the implementation.
	/// </summary>
	void ApplyAbility(ActorAbilityProfile ability, Actor actor, int callNumber);
	
	// starts some action to run
	void StartAction(GameAction action);
	
	// starts wait action. See implementation of wait action for explanation about what's the difference
	void StartAction<T>(ActionWait<T> action, T param);
	
	// attaches satelite influence to target actor and starts it
	void StartSateliteForActor(Actor actor, IInfluenceSatelite satelite);
	
	// creates new AOE, than starts it and associates action with it, so we can track it finish
	// but we cannot cast both AOE and attach it to actor in one step, because of getentity method, that locates
	// target in the environment, not in the actor state
	void AddAOE(Actor actor, ActionWait<AOEStartParams> aoe);
	
	// Turns all icons to be visible or invisible on it's model.
	void IconsVisible(Actor actor, bool flag);
	
	// Abilities button events handlers
	void Handle_AbilityBtnReleased(AbilityButton ui);
	/// <summary>
	/// The drop carries the Vector3 position where the button was released over the field; a plain
	/// release carries none.
	/// </summary>
	void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position);
	/// <summary>
	/// Drag start, drop and release each arrive as a separate call.
	/// </summary>
	void Handle_AbilityBtnDragStarted(AbilityButton ui);
	
	// tries to find an inventory ability for skills, that were not in the source profile of actor
	bool ApplyCustomAbility(Actor actor, string refId);
	
	// removes everything, besides type of influence from target's influences
	void RemoveActorsInfluences(Actor actor);
	
	// Removes all satelites, belonging to actor
	void RemoveAllSatelites<T>(Actor actor);
	// Removes all satelites, belonging to actor && motherAbility
	void RemoveAllTimeSatelites<T>(Actor actor, ActorAbilityProfile parent);
	
	// Skips first ability cast
	void SkipFirstCast(Actor actor);
	
	// Retrieves saved custom actor ability by it's refid
	ActorAbilityProfile CustomAbilityByRefId(Actor actor, string refId);
	
	// starts the ability to act for given actor
	void StartAbility(Actor actor, ActorAbilityProfile abilityProfile);
}
