/*
 * Treasure on the map with a configured gold capacity of 500 by default, and a pickedUpByHero flag
 * that ApplyState copies from a restored MapTreasure.
 */
using System.Xml.Serialization;

public class MapTreasure : MapEntity
{
    public bool pickedUpByHero;

    [System.Serializable]
    [XmlType("MapTreasure.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public int goldCapacity = 500;
    }

    public new Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public override void ApplyState(Entity other)
    {
        MapTreasure restoredEntity = other as MapTreasure;
        if (restoredEntity != null)
        {
            pickedUpByHero = restoredEntity.pickedUpByHero;
        }
    }
}
