/*
 * Tracks which circular area triggers contain the hero and raises enter and leave events. Start
 * caches the hero token, which BeginSpectating needs. BeginSpectating records the triggers the
 * hero already stands in without raising events, then hooks Handle_Update to the frame callback.
 * Each frame, newly occupied enabled triggers raise OnHeroEnterAreaTrigger. Tracked triggers the
 * hero has left are removed and raise OnHeroLeaveAreaTrigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapTriggersSpectator : GameProcess {

    MapContext ctx;

    Token heroToken;

    /// <summary>
    /// A trigger listed here does not raise enter again until it is removed.
    /// </summary>
    List<Trigger> currentTriggersOccupiedByHero = new List<Trigger>(1);

    public MapTriggersSpectator(MapContext ctx) {
        this.ctx = ctx;
    }

    public event Action<Trigger> OnHeroEnterAreaTrigger;
    public event Action<Trigger> OnHeroLeaveAreaTrigger;

    public override void Start() {
        base.Start();
        heroToken = ctx.heroToken;
    }

    public virtual void BeginSpectating() {
        currentTriggersOccupiedByHero = GetOccupiedTriggers();
        ctx.app.unityApplication.OnUpdate += Handle_Update;
    }

    /// <summary>
    /// Besides returning the newly entered triggers, this appends each one to
    /// currentTriggersOccupiedByHero.
    /// </summary>
    List<Trigger> GetOccupiedTriggers() {
        List<Trigger> triggers = new List<Trigger>();
        foreach (Trigger t in ctx.filter_allTriggers) {
            if (t.enabled && IsPointInTriggerArea(t, heroToken.position) && !currentTriggersOccupiedByHero.Contains(t)) {
                currentTriggersOccupiedByHero.Add(t);
                triggers.Add(t);
            }
        }

        return triggers;
    }

    /// <summary>
    /// If the hero is still inside, the next frame reports this trigger as entered again.
    /// </summary>
    public void ResetTriggerOccupation(Trigger trigger) {
        currentTriggersOccupiedByHero.Remove(trigger);
    }

    void Handle_Update() {
        List<Trigger> enteredTriggers = GetOccupiedTriggers();

        foreach (Trigger entered in enteredTriggers) {
            LangUtils.InvokeEvent(OnHeroEnterAreaTrigger, entered);
        }

        // Leaves are collected first and removed afterwards because the list cannot change while
        // it is being enumerated.
        List<Trigger> leavedTriggers = null;
        foreach (Trigger current in currentTriggersOccupiedByHero) {
            if (!IsPointInTriggerArea(current, heroToken.position)) {
                if (leavedTriggers == null) {
                    leavedTriggers = new List<Trigger>();
                }
                leavedTriggers.Add(current);
            }
        }

        if (leavedTriggers != null) {
            currentTriggersOccupiedByHero.RemoveAll(i => leavedTriggers.Contains(i));
            foreach (Trigger leaved in leavedTriggers) {
                LangUtils.InvokeEvent(OnHeroLeaveAreaTrigger, leaved);
            }
        }
    }

    /// <summary>
    /// Uses 3D distance, so height counts. Inside means squared distance below scale squared.
    /// Example: scale 3 and distance 2 gives 4 &lt; 9.
    /// </summary>
    private bool IsPointInTriggerArea(Trigger trigger, Vector3 point) {
        return (trigger.GetCfg().location.position - point).sqrMagnitude < trigger.GetCfg().location.scale * trigger.GetCfg().location.scale;
    }

    protected override void Release() {
        if (actionState == ActionState.Started) {
            ctx.app.unityApplication.OnUpdate -= Handle_Update;
        }
    }

    /// <summary>
    /// Returns the live tracking list, not a copy.
    /// </summary>
    public List<Trigger> GetCurrentTriggersOccupiedByHero() {
        return currentTriggersOccupiedByHero;
    }
}
