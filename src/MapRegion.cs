/*
 * Map region entity with no behavior of its own; its configuration adds only a localized caption,
 * read through GetCfg.
 */
using System.Xml.Serialization;

using Zenmetor.Localization;

public class MapRegion : MapEntity
{    
    [System.Serializable]
    [XmlType("MapRegion.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public LocalizedString regionCaption;
    }
    
    public new Configuration GetCfg() { return cfg as Configuration; }    
}
