/*
 * Hero entity on the map whose only restored runtime state is its Vector3 position, which
 * ApplyState copies from another MapHero; its configuration adds no fields.
 */
using System.Xml.Serialization;

using UnityEngine;

public class MapHero : MapEntity
{
    public Vector3  position;
    
    [System.Serializable]
    [XmlType("MapHero.Configuration")]
    public new class Configuration : EntityConfiguration
    {
       
    }
    
    public new Configuration GetCfg() { return cfg as Configuration; }

    public override void ApplyState(Entity other)
    {
        MapHero restoredEntity = other as MapHero;
        if (restoredEntity != null)
        {
            position = restoredEntity.position;
        }
    }
}
