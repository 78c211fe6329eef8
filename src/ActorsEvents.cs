/*
 * Central table of callbacks for actor activity. Each field is a public Action delegate that any
 * holder can subscribe to, replace or invoke, and a null field means no listener, so invokers must
 * check for null. Property changes go through a dictionary keyed by ActorProperty. Shutdown drops
 * every subscriber at once but leaves the dictionary's keys in place, so the object can be reused.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ActorsEvents
{
    #region HP
    public Action<Actor, Actor> OnActorInjured;
    public Action<Actor> OnActorInjuredByAbility;

    public Action<Actor> OnActorKilled;

    public Action<Actor> OnActorTurnToEvil;
    public Action<Actor> OnActorTurnBack;
    public Action<Actor> OnActorChangedHp;

    #endregion
    public Action<Actor> OnActorAutoAtack;
    public Action<Actor, Actor> OnActorTargetUnreachable;

    #region Attack
    public Action<Actor, Actor> OnAttackStarted;
    public Action<Actor, ActorHitProfile> OnAttackFinished;
    public Action<Actor, ActorStunProfile> OnStunFinished;
    public Action<Actor, ActorAbilityProfile> OnApplyAbility;
    #endregion

    #region Hit

    public Action<Actor, Actor, ActorHitProfile, Vector3> OnActorHitByProjectile;
    public Action<Actor> OnActorDied;
    #endregion

    #region Ability
    public Action<Actor, ActorAbilityProfile, Vector3> OnAbilityDrop;
    public Action<Actor, ActorAbilityProfile> OnAbilityReleased;
    #endregion

    #region Move
    public Action<Actor> OnMoveFinished;
    #endregion

    #region Property
    /// <summary>
    /// The constructor gives every property a key, so handlers can be attached with
    /// OnActorPropertyChange[p] += h. That statement reads the entry first, and a missing key would
    /// throw KeyNotFoundException.
    /// </summary>
    public Dictionary<ActorProperty, Action<Actor, float, float>> OnActorPropertyChange;
    #endregion

    #region Launchers

    public Action OnAllMonstersKill;
    public Action OnAllHeroesKill;
    public Action<Actor> OnActorStarted;

    #endregion

    #region Update

    public Action OnUpdate;
    public Action OnUpdate300Ms;
    public Action OnUpdate100Ms;
    #endregion

    #region Methods

    /// <summary>
    /// Sets the entries to null instead of clearing the dictionary, so ContainsKey stays true for
    /// every property and later += subscriptions keep working.
    /// </summary>
    public void Shutdown()
    {
        OnActorInjured = null;
        OnActorInjuredByAbility = null;
        OnActorKilled = null;
        OnActorTurnToEvil = null;
        OnActorTurnBack = null;
        OnActorChangedHp = null;
        OnActorAutoAtack = null;
        OnActorTargetUnreachable = null;
        OnAttackStarted = null;
        OnAttackFinished = null;
        OnStunFinished = null;
        OnApplyAbility = null;
        OnActorDied = null;
        OnAbilityDrop = null;
        OnAbilityReleased = null;
        OnMoveFinished = null;
        OnAllMonstersKill = null;
        OnAllHeroesKill = null;
        OnActorStarted = null;
        OnActorHitByProjectile = null;
        OnUpdate = null;
        OnUpdate300Ms = null;
        OnUpdate100Ms = null;
        for (int i = 0; i < (int)ActorProperty.NUM_PROPERTIES; ++i)
        {
            OnActorPropertyChange[(ActorProperty)i] = null;
        }

    }

    #endregion

    #region Конструктор

    public ActorsEvents()
    {
        OnActorPropertyChange = new Dictionary<ActorProperty, Action<Actor, float, float>>();
        // Null is a valid starting value, because adding a handler to a null delegate yields that
        // handler alone.
        for (int i = 0; i < (int)ActorProperty.NUM_PROPERTIES; ++i)
        {
            OnActorPropertyChange[(ActorProperty)i] = null;
        }

    }

    #endregion
}
