/*
 * Base class for map entities. It links each entity to the Token and Trigger tagged with its
 * configuration id, and it supplies default activity, attraction, visual-state and timer answers
 * that subclasses override. GetVisualState combines IsActive and ShouldAttract, so overriding
 * either one changes the displayed state.
 */
using System.Xml.Serialization;

public class MapEntity : Entity
{
    private Token   _childToken         = null;
    private Trigger _childTrigger       = null;

    [XmlIgnore]
    public Token   childToken
    {
        get { return _childToken; }
        set { _childToken = value; }
    }

    [XmlIgnore]
    public Trigger childTrigger
    {
        get { return _childTrigger; }
        set { _childTrigger = value; }
    }

    /// <summary>
    /// Re-finds both links by tag on each call and replaces the earlier ones; either link becomes
    /// null when no entity carries the configuration id as a tag.
    /// </summary>
    public virtual void UpdateLinks(MapContext ctx)
    {
        // scheme with dynamic search
        _childToken     = ctx.entities.FindEntityByTags<Token>(cfg.id);
        _childTrigger   = ctx.entities.FindEntityByTags<Trigger>(cfg.id);
    }
    
    public virtual bool IsActive(MapContext ctx)
    {
        return true;
    }

    public virtual bool ShouldAttract(MapContext ctx)
    {
        return true;
    }
    
    public virtual MapEntityVisualState GetVisualState(MapContext ctx)
    {
        if (IsActive(ctx))
        {
            return ShouldAttract(ctx) ? MapEntityVisualState.Attractive : MapEntityVisualState.Common;
        }
        else
        {
            return MapEntityVisualState.UnActive;
        }
    }
    
    public virtual string GetMapTimerId(MapContext ctx)
    {
        return string.Empty;
    }
}
