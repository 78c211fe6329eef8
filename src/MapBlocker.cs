/*
 * Represents a map obstacle with a blocked flag. ApplyState restores the flag from saved state.
 * Unblock clears it, hides the linked token and disables the linked trigger found through
 * MapEntity. Its configuration adds a message, an icon path and an unlock level.
 */
using System.Xml.Serialization;

public class MapBlocker : MapEntity
{
    public bool              isBlocked = true;
    
    [System.Serializable]
    [XmlType("MapBlocker.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public Zenmetor.Localization.LocalizedString    message;
        public string                               iconPath;
        public int                                  itemsUnlockLevel;
    }
    
    public new Configuration GetCfg() { return cfg as Configuration; }
    
    public override void ApplyState(Entity other)
    {
        // Restores only isBlocked; an argument that is not a MapBlocker is ignored and leaves the
        // current value in place.
        MapBlocker restoredEntity = other as MapBlocker;
        if (restoredEntity != null)
        {
            isBlocked    = restoredEntity.isBlocked;
        }
    }
    
    /// <summary>
    /// Unblock the path.
    /// </summary>
    public void Unblock()
    {        
        isBlocked        = false;

		/// disable token and trigger here
        if (childToken != null)
        {
            childToken.visible = false;
        }
        
        if (childTrigger != null)
        {
            childTrigger.enabled = false;
        }
            
    }
}
