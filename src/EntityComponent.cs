using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// An entity component is an object attached to an entity, that
/// gives it different abilities, such as rendering the entity onscreen
/// or scaling it
/// By itself, an entity component does not so anything, but it follows an order of
/// call of two basic methods Update and Render of its entity and performs on them
/// operations needed. 
/// </summary>
public class EntityComponent
{
    public EntityComponent()
    {
    }

    /// <summary>
    /// Event when component is destroyed.
    /// </summary>
    public event Action OnDestroy;

    /// <summary>
    /// Entity that is the component attached to.
    /// </summary>
    public Entity entity { get; private set; }

    /// <summary>
    /// Sets the entity of the component. Created only to be used internaly in
    /// entity class. Should never be used externally.
    /// </summary>
    public void SetEntity(Entity newEntity)
    {
        // Setting the same entity again, or null while already detached, does nothing.
        if (entity != null && newEntity == null)
        {
            // Detach
            HandleEntityDetach();
            entity = null;
        }
        else if (entity == null && newEntity != null)
        {
            // Attach
            entity = newEntity;
            HandleEntityAttach();
        }
        else if (entity != null && newEntity != null && entity != newEntity)
        {
            // Exchange
            HandleEntityDetach();
            entity = newEntity;
            HandleEntityAttach();
        }
    }

    /// <summary>
    /// Called once component is attached to a new entity
    /// </summary>
    protected virtual void HandleEntityAttach()
    {
    }

    /// <summary>
    /// Called once component is detached from an entity
    /// </summary>
    protected virtual void HandleEntityDetach()
    {
    }

    public EntityComponentClass Get<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        // These helpers throw if the component is not attached to an entity.
        return entity.Get<EntityComponentClass>();
    }

    public IEnumerable<EntityComponentClass> GetAll<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        return entity.GetAll<EntityComponentClass>();
    }

    public bool Has<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        return entity.Has<EntityComponentClass>();
    }

    public void Add<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        entity.Add<EntityComponentClass>();
    }

    public void Add<EntityComponentClass>(EntityComponentClass component) where EntityComponentClass : EntityComponent
    {
        entity.Add(component);
    }

    public void Remove<EntityComponentClass>(EntityComponentClass component) where EntityComponentClass : EntityComponent
    {
        entity.Remove(component);
    }

    public virtual void Destroy()
    {
        LangUtils.InvokeEvent(OnDestroy);
    }
}
