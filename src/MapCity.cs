/*
 * Map city entity that keeps a visited flag across state restore and attracts attention while its
 * city mission exists and is not completed.
 */
using System.Xml.Serialization;

public class MapCity : MapEntity
{
    public bool visited;

    [System.Serializable]
    [XmlType("MapCity.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public Zenmetor.Localization.LocalizedString    cityCaption;
    }

    public new Configuration GetCfg() { return cfg as Configuration; }

    public override void ApplyState(Entity other)
    {
        MapCity mapCity = other as MapCity;
        if (mapCity != null)
        {
            visited = mapCity.visited;
        }
    }
    
    public override bool ShouldAttract(MapContext ctx)
    {
        // A city with no mission returns false, so it is never marked attractive.
        Mission m = ctx.app.coreCtx.missionManager.GetCityMission(this);
        return (m != null && !m.isCompleted);
    }
}
