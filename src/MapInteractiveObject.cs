/*
 * Groups a map entity with its token and trigger so they can be shown, enabled, animated and
 * marked for serialization together. The constructor accepts any one of the three and resolves the
 * other two through the outer MapEntity's links. It then takes its starting visibility and enabled
 * state from the token and trigger. Appearing and disappearing go through the
 * MapEntityViewController on the token's GameObject. A disappearance finishes when the controller
 * reports the despawn animation, which hides and disables the group.
 */
using UnityEngine;

public class MapInteractiveObject
{
    public Token        token       { get { return _token; } private set { } }
    public MapEntity    mapEntity   { get { return _mapEntity; } private set { } }
    public Trigger      trigger     { get { return _trigger; } private set { } }
    /// <summary>
    /// Setting visible or enabled stores the value and also pushes it to the token and trigger.
    /// </summary>
    public bool         visible     { get { return _visible; } set { SetVisible(value); } }
    public bool         enabled     { get { return _enabled; } set { SetEnabled(value); } }
    public bool         shouldSerialize { get { return _shouldSerialize; } set { SetShouldSerialize(value); } } 
    MapEntity           _mapEntity;
    Token               _token;
    Trigger             _trigger;
    MapContext          _ctx;
    bool                _visible;
    bool                _enabled;
    bool                _shouldSerialize;

    public MapInteractiveObject(MapContext ctx, Entity source)
    {
        _ctx            = ctx;
        InitByEntity(source);
    }

    #region AsSingle
    public void AppearOnMap(AppearanceAnimation animType)
    {
        // Does nothing before the map context has started, while hidden, or without a token. With
        // AppearanceAnimation.None it skips the appear animation but still refreshes the visual
        // state.
        if (!_ctx.started || !visible || _token == null)
            return;

        GameObject tokenGO  = _token.GetGameObject();
        if (tokenGO == null)
            return;
        
        MapEntityViewController viewController = tokenGO.GetComponent<MapEntityViewController>();
        
        if (viewController == null)
            return;

        if (animType != AppearanceAnimation.None)
        {
            viewController.Appear();
        }
        
        UpdateVisualState();
    }
    
    public void DisappearFromMap()
    {
        if (!_ctx.started || !visible)
            return;
        
        GameObject tokenGO  = _token.GetGameObject();
        if (tokenGO == null)
            return;
        
        MapEntityViewController viewController = tokenGO.GetComponent<MapEntityViewController>();
        
        if (viewController == null)
            return;

        // Subscribes before starting Disappear; each call adds another subscription to the
        // controller's event.
        viewController.OnAnimFinished += Handle_AnimationFinished;
        viewController.Disappear();
    }

    public void Handle_AnimationFinished(string animationName)
    {
        // Only the despawn animation hides and disables the group; other animation names are
        // ignored.
        if (animationName == "despawn")
        {
            
            visible = false;
            enabled = false;
            return;
        }
    }
    #endregion
        
    void SetEnabled(bool enabled)
    {
        _enabled = enabled;

        if (_trigger != null)
            _trigger.enabled = enabled;
        if (_token != null)
            _token.interactive = enabled;
    }
    
    void SetVisible(bool visible)
    {       
        _visible = visible;

        if (_token != null)
        {
            _token.visible = visible;
            // Visibility also drives the trigger, but only when a token exists. SetVisible and
            // SetEnabled both write trigger.enabled, and the later call wins.
            if (_trigger != null) _trigger.enabled = visible;
        }
    }
    
    void SetShouldSerialize(bool serialize)
    {
        _shouldSerialize = serialize;
        
        if (_trigger != null)
            _trigger.shouldSerialize = serialize;
        if (_token != null)
            _token.shouldSerialize = serialize;
        if (_mapEntity != null)
            _mapEntity.shouldSerialize = serialize;
    }
    
    void InitByEntity(Entity source)
    {
        // A source that is none of Token, Trigger or MapEntity leaves all three references null.
        if (source is Token)
        {
            _token      = source as Token;
            _mapEntity  = _ctx.entities.GetOutterEntity<MapEntity>(_token);
            if (_mapEntity != null) 
            {
                _trigger = _mapEntity.childTrigger;
            }
        }
        else if (source is Trigger)
        {
            _trigger    = source as Trigger;
            _mapEntity  = _ctx.entities.GetOutterEntity<MapEntity>(_trigger);
            if (_mapEntity != null) 
            { 
                _token = _mapEntity.childToken;
            }
        }
        else if (source is MapEntity)
        {
            _mapEntity  = source as MapEntity;
            _token      = _mapEntity.childToken;
            _trigger    = _mapEntity.childTrigger;
        }

        // startEnabled is read before SetVisible, which can overwrite trigger.enabled with the
        // token's visibility; SetEnabled then restores it. Missing parts default to visible and
        // enabled.
        bool startEnabled = trigger != null ? trigger.enabled : true;
        SetVisible(token != null ? token.visible : true);
        SetEnabled(startEnabled);
    }

    public void UpdateVisualState()
    {
        GameObject tokenGO  = _token.GetGameObject();
        if (tokenGO == null)
            return;

        MapEntityViewController viewController = tokenGO.GetComponent<MapEntityViewController>();
        
        if (viewController == null)
            return;
        
        // Maps each visual state to an animation state name; a value outside these four cases
        // changes nothing.
        MapEntityVisualState visualState = _mapEntity.GetVisualState(_ctx);
        switch (visualState)
        {
            case MapEntityVisualState.UnActive:         viewController.SwitchState("idle"); break;
            case MapEntityVisualState.Common:           viewController.SwitchState("cidle"); break;
            case MapEntityVisualState.SemiAttractive:   viewController.SwitchState("saidle"); break;
            case MapEntityVisualState.Attractive:       viewController.SwitchState("aidle"); break;
        }
    }
}
