/*
 * Describes battle encounters on the map. BattleInfo wraps a BattleRef looked up by id and can be
 * tagged with the MapEncounter it came from. MapEncounter decides its activity, attraction, timer
 * and visual state through the mission manager. An encounter is active only when an active mission
 * targets it and that mission can be played. When it is inactive, it shows as semi-attractive or
 * unactive.
 */
using System.Xml.Serialization;

public struct BattleInfo
{
    public BattleInfo(string battleId)
    {
        battleRef = Reference.Get<BattleRef>(battleId);
        // A BattleInfo built from a bare battle id has no owning map encounter, so this id is
        // empty rather than null.
        MapEncounterId = string.Empty;
    }

    public BattleInfo(MapEncounter mapEncounter)
    {
        var mapCfg = mapEncounter.GetCfg();
        battleRef = Reference.Get<BattleRef>(mapCfg.battleId);
        MapEncounterId = mapEncounter.id;
    }

    public string encounterId
    {
        get { return battleRef.encounterId; }
        private set { }
    }

    public string sceneId
    {
        get { return battleRef.sceneId; }
        private set { }
    }

    public string battleId
    {
        get { return battleRef.id; }
        private set { }
    }

    public string MapEncounterId;
    public BattleRef battleRef;
}

public class MapEncounter : MapEntity
{    
    /// <summary>
    /// Defaults to DateTime.MinValue until a restored state supplies another value; together with
    /// isLockedByMission, it is what ApplyState copies.
    /// </summary>
    public System.DateTime  lastDefeatTime  = System.DateTime.MinValue;
    public bool             isLockedByMission = true;

    [System.Serializable]
    [XmlType("MapEncounter.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public string       battleId        = string.Empty;
        public int          respawnMinutes  = 1;
    }

    public new Configuration GetCfg() { return cfg as Configuration; }

    public override void ApplyState(Entity other)
    {
        MapEncounter restoredEntity = other as MapEncounter;
        if (restoredEntity != null)
        {
            lastDefeatTime      = restoredEntity.lastDefeatTime;
            isLockedByMission   = restoredEntity.isLockedByMission;
        }
    }
    
    public override bool IsActive(MapContext ctx)
    {
        Mission m = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
         if (m == null)
            return false;
         
         if (!ctx.app.coreCtx.missionManager.CanPlayMission(m))
            return false;
         
        return true;
    }

    public override bool ShouldAttract(MapContext ctx)
    {
        Mission m = ctx.app.coreCtx.missionManager.GetMissionForMapEntity(this);

        return (m != null && !m.isCompleted);
    }
    
    public override string GetMapTimerId(MapContext ctx)
    {
        Mission m = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
        // Uses the active mission's timer id ("mission_" plus the mission id) when one exists;
        // otherwise it falls back to the base empty string.
        return m != null ? m.timerId : base.GetMapTimerId(ctx);
    }
    
    public override MapEntityVisualState GetVisualState(MapContext ctx)
	{
        if (IsActive(ctx))
        {
            return ShouldAttract(ctx) ? MapEntityVisualState.Attractive : MapEntityVisualState.Common;
        }
        else
        {
            // For an inactive but attractive encounter, a completed mission on the mission's
            // source entity shows it as unactive. Every other inactive case shows it as
            // semi-attractive.
            if (ShouldAttract(ctx))
            {
                Mission m = ctx.missionManager.GetMissionForMapEntity(this);
                
                if (m != null)
                {
                    MapEntity blocker = ctx.entities.GetLooseType<MapEntity>(m.sourceEntityId);
                    if (blocker != null)
                    {
                        Mission mBl = ctx.missionManager.GetMissionForMapEntity(blocker);
                        if (mBl != null && mBl.isCompleted)
                            return MapEntityVisualState.UnActive;
                    }
                }
                
                return MapEntityVisualState.SemiAttractive;
            }
            else
            {
                return MapEntityVisualState.SemiAttractive;
            }
        }
    }    
}
