using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps entities, re-raises their component and state events, and serves lookups by id, tag and
/// outer id.
/// </summary>
public class EntityList : MultiTypedList<Entity>
{
    public EntityList()
    {
    }

    public event Action<Entity> OnEntityAdded;

    public event Action<Entity> OnEntityRemoved;

    public event Action<Entity> OnUpdateFilters;

    /// <summary>
    /// Invoked, when a component is attached to any entity on the list
    /// </summary>
    public event Action<EntityComponent> OnComponentAttached;

    /// <summary>
    /// Invoked, when a component is detached from any entity on the list
    /// </summary>
    public event Action<EntityComponent> OnComponentDetached;

    /// <summary>
    /// Retrieves first found entity of given type and with given id
    /// </summary>
    public EntityClass Get<EntityClass>(string id) where EntityClass : Entity
    {
        // Exact type only. Use GetLooseType to include subclasses.
        return (EntityClass)items.Find(i => i.GetType() == typeof(EntityClass) && i.id == id);
    }

    /// <summary>
    /// Retrieves first found entity of given type and with given id
    /// </summary>
    public EntityClass GetLooseType<EntityClass>(string id) where EntityClass : Entity
    {
        return (EntityClass)items.Find(i => i is EntityClass && i.id == id);
    }

    /// <summary>
    /// Gets list of all entity components of given type in all entities
    /// </summary>
    public List<EntityComponentClass> GetAllComponentsOfType<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        var result = new List<EntityComponentClass>();
        items.ForEach(i => LangUtils.AddCollection(result, i.GetAll<EntityComponentClass>()));
        return result;
    }

    /// <summary>
    /// Adds the given entity and assigns subscriber function of each event of the
    /// entity added to this list
    /// </summary>
    public override void Add<EntityClass>(EntityClass entity)
    {
        base.Add(entity);
        // Adds the handlers per entity, so adding the same entity twice makes every event fire
        // twice.
        entity.OnComponentAttach += Handle_ComponentAttach;
        entity.OnComponentDetach += Handle_ComponentDettach;
        entity.OnStateChanged += Handle_StateChanged;
        LangUtils.InvokeEvent(OnEntityAdded, entity);
    }

    /// <summary>
    /// Removes the given entity and unsubscribes all events of the entity from
    /// this list
    /// </summary>
    public override void Remove<EntityClass>(EntityClass entity)
    {
        base.Remove(entity);
        entity.OnComponentAttach -= Handle_ComponentAttach;
        entity.OnComponentDetach -= Handle_ComponentDettach;
        entity.OnStateChanged -= Handle_StateChanged;
        LangUtils.InvokeEvent(OnEntityRemoved, entity);
    }

    public void UpdateFilters(Entity entity)
    {
        LangUtils.InvokeEvent(OnUpdateFilters, entity);
    }

    public override void Clear()
    {
        // OnEntityRemoved fires for each entity before the list itself is emptied.
        foreach (Entity entity in items)
        {
            entity.OnComponentAttach -= Handle_ComponentAttach;
            entity.OnComponentDetach -= Handle_ComponentDettach;
            entity.OnStateChanged -= Handle_StateChanged;
            LangUtils.InvokeEvent(OnEntityRemoved, entity);
        }
        base.Clear();
    }

    /// <summary>
    /// Retrieves all objects that have all the givens tags and are of given class
    /// </summary>
    public IEnumerable<EntityClass> FindEntitiesByTags<EntityClass>(params string[] tags) where EntityClass : Entity
    {
        return items.FindAll((i) =>
        {
            if (!(i is EntityClass)) return false;
            // An entity with no tags never matches, even when no tags are asked for. Empty or null
            // tags in the query are ignored.
            var foundTags = 1 == 1 && i.tags.Length > 0;
            foreach (var tag in tags)
            {
                if (!string.IsNullOrEmpty(tag))
                {
                    foundTags &= i.tags.Contains(tag);
                }
            }
            return foundTags;
        }).Cast<EntityClass>();
    }

    /// <summary>
    /// Retrieves the first object that has all the givens tags and is of given class
    /// </summary>
    public EntityClass FindEntityByTags<EntityClass>(params string[] tags) where EntityClass : Entity
    {
        return FindEntitiesByTags<EntityClass>(tags).FirstOrDefault();
    }

    /// <summary>
    /// Retrieves the entity that the given entity is attached to
    /// </summary>
    public EntityClass GetOutterEntity<EntityClass>(Entity entity) where EntityClass : Entity
    {
        return (EntityClass)items.Find(i =>
        {
            if (!(i is EntityClass))
            {
                return false;
            }
            // Matches by id only. A null outterEntityId finds only an entity whose id is also
            // null.
            return i.id == entity.outterEntityId;
        });
    }

    private void Handle_ComponentAttach(EntityComponent component)
    {
        LangUtils.InvokeEvent(OnComponentAttached, component);
    }

    private void Handle_ComponentDettach(EntityComponent component)
    {
        LangUtils.InvokeEvent(OnComponentDetached, component);
    }

    public void Handle_StateChanged(Entity entity)
    {
        LangUtils.InvokeEvent(OnUpdateFilters, entity);
    }
}
