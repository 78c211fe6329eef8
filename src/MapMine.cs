/*
 * Mine on the map that the player conquers, grabs gold from periodically, and loses when an
 * overtake timer fires. Its MineRef, looked up in Configure from the configured mine id, supplies
 * income, income period and owning-time range. Two global timers named after the entity id drive
 * it. An unexpired grab timer makes the mine inactive, and the overtake timer triggers Overtake.
 * TimerHandler refreshes the visual state and removes whichever timer fired.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class MapMine : MapEntity
{
    public bool             isOwnedByPlayer     = false;

    /// <summary>
    /// Set by Configure; before that, conquerBattleId falls back to a fixed battle id.
    /// </summary>
    MineRef                 _ref                = null;

    [Serializable]
    [XmlType("MapMine.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public string mineId = "default_mine";
    }

    public new Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public string conquerBattleId
    {
        get { return _ref == null ? "default_mine_battle" : _ref.battleId; }
    }

    public int goldIncome
    {
        get { return _ref.income; }
    }

    public override void ApplyState(Entity other)
    {
        MapMine restoredEntity = other as MapMine;
        if (restoredEntity != null)
        {
            isOwnedByPlayer = restoredEntity.isOwnedByPlayer;
        }
    }

    public override void Configure(EntityConfiguration cfg)
    {
        base.Configure(cfg);
        _ref = Reference.Get<MineRef>(GetCfg().mineId);
    }

    public override bool IsActive(MapContext ctx)
    {
        Mission m = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
        if (m == null)
            return false;

        bool expired    = false;
        // The mine is inactive while the grab timer is present and not yet expired. With no timer
        // or an expired one, it is active as long as an active mission targets it.
        var timerState  = ctx.app.globalTimers.CheckTimer(GetGrabTimerId(), out expired);
        
        if (timerState != TimerState.NotPresent && !expired)
            return false;

        return true;
    }

    public override bool ShouldAttract(MapContext ctx)
    {
        return !isOwnedByPlayer;
    }

    public string GetGrabTimerId()
    {
        // Timer ids are the entity id plus a suffix; for example, id mine1 gives mine1mine_grab,
        // so each mine has its own pair of timers.
        return id + "mine_grab";
    }

    public string GetOvertakeTimerId()
    {
        return id + "mine_over";
    }

    public override string GetMapTimerId(MapContext ctx)
    {
        return GetGrabTimerId();
    }

    public bool CanBeGrabbed(MapContext ctx)
    {
        bool expired    = false;
        bool timerPresent = ctx.app.globalTimers.CheckTimer(GetGrabTimerId(), out expired) == TimerState.Present;

        // True for an owned mine that has no grab timer, or whose grab timer is present and
        // expired.
        return isOwnedByPlayer && ((expired && timerPresent) || !timerPresent);
    }

    public void Conquer(MapContext ctx)
    {
        if (!isOwnedByPlayer)
        {
            isOwnedByPlayer = true;

            // Owning time is a random value between the reference's min and max, multiplied by 60
            // and rounded; for example, 2.5 becomes 150.
            float px = UnityEngine.Random.Range(_ref.minOwningTime, _ref.maxOwningTime);

            /// start overtake timer
            ctx.app.globalTimers.RegisterTimerDurationFromNow(GetOvertakeTimerId(), Mathf.RoundToInt(px * 60.0f));
            ctx.app.globalTimers.AddTimerCallback(GetOvertakeTimerId(), TimerHandler);
            GameAnalytics.LogFlurry_MINE_CAPTURED(ctx, this);
        }
    }

    public void Grab(MapContext ctx)
    {
        if (isOwnedByPlayer)
        {
            /// start grab time
            ctx.app.globalTimers.RegisterTimerDurationFromNow(GetGrabTimerId(), Mathf.RoundToInt(_ref.goldIncomePeriod * 60.0f));
            ctx.app.globalTimers.AddTimerCallback(GetGrabTimerId(), TimerHandler);
            // Each grab adds goldIncome to the player's soft value and restarts the grab timer for
            // another period.
            ctx.app.coreCtx.player.soft += goldIncome;

            GameAnalytics.LogFlurry_MINE_GRABBED(ctx, this);
            ctx.app.gameNotifications.ResetLocalNotifications();
        }
    }

    public void Overtake(MapContext ctx)
    {
        if (isOwnedByPlayer)
        {
            // Losing ownership also removes both timers, so neither a grab period nor an overtake
            // can fire for a mine the player no longer owns.
            isOwnedByPlayer = false;

            /// unregister grab timer
            ctx.app.globalTimers.UnregisterTimer(GetGrabTimerId());

            /// unregister overtake timer
            ctx.app.globalTimers.UnregisterTimer(GetOvertakeTimerId());
        }
    }

    /// actually just last callback remains, so when time's out it should switch state back to cidle
    public void TimerHandler(string timerId)
    {
        // Overtake runs only for the overtake timer. For either timer, the visual state is
        // refreshed and the fired timer is unregistered through App.Instance rather than a passed
        // context.
        if (timerId == GetOvertakeTimerId())
        {
            Overtake(App.Instance().mapCtx);
        }

        App.Instance().mapCtx.UpdateMapEntityVisualState(this);
        App.Instance().globalTimers.UnregisterTimer(timerId);
    }

    public bool RollOvertakeChance()
    {
        return RandomUtils.RaffleOff(0.1f);
    }

    public override MapEntityVisualState GetVisualState(MapContext ctx)
    {
        var baseState = base.GetVisualState(ctx);
        // An active mine that does not attract, meaning one the player owns, becomes attractive
        // once it can be grabbed.
        if (baseState == MapEntityVisualState.Common)
        {
            /// if can be grabbed, set atractive visual state
            return CanBeGrabbed(ctx) ? MapEntityVisualState.Attractive : baseState;
        }

        return baseState;
    }
}
