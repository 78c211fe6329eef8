using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// An entity is a bag of components, plus an id, tags and a configuration used for lookup and
/// serialization.
/// </summary>
public class Entity
{
    [HideInInspector]
    public string id;

    [HideInInspector]
    public string outterEntityId;

    [HideInInspector]
    [XmlIgnore]
    public EntityConfiguration cfg;

    [HideInInspector]
    public string[] tags = new string[0];

    [HideInInspector]
    public bool shouldSerialize = true;

    protected List<EntityComponent> components = new List<EntityComponent>();

    public Entity()
    {
    }

    public event Action OnDestroy;

    public event Action<Entity> OnStateChanged;

    public event Action<EntityComponent> OnComponentAttach;

    public event Action<EntityComponent> OnComponentDetach;

    /// <summary>
    /// Destroys the entity gracefully executing all needed shutdown procedures,
    /// including destroying all its components
    /// </summary>
    public void Destroy()
    {
        // Components stay in the list after they are destroyed, and none are detached.
        foreach (EntityComponent c in components)
        {
            c.Destroy();
        }
        LangUtils.InvokeEvent(OnDestroy);
    }

    /// <summary>
    /// Adds an EntityComponent with the given class
    /// </summary>
    public void Add<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        // The component type needs a public parameterless constructor.
        EntityComponentClass component = (EntityComponentClass) // Instantiate the class.
            Activator.CreateInstance(typeof(EntityComponentClass));
        Add(component);
    }

    /// <summary>
    /// Adds a given EntityComponent object to the entity
    /// </summary>
    public void Add<EntityComponentClass>(EntityComponentClass component) where EntityComponentClass : EntityComponent
    {
        // The component is added to the list before SetEntity, so its attach hook can already find
        // its siblings.
        components.Add(component);
        component.SetEntity(this);
        LangUtils.InvokeEvent(OnComponentAttach, component);
    }

    /// <summary>
    /// Removes a given EntityComponent instance from the entity
    /// </summary>
    public void Remove<EntityComponentClass>(EntityComponentClass component) where EntityComponentClass : EntityComponent
    {
        // Detach runs before removal, so the hook still sees the other components.
        component.SetEntity(null);
        components.Remove((EntityComponent) component);
        LangUtils.InvokeEvent(OnComponentDetach, component);
    }

    /// <summary>
    /// Returns any EntityComponent object that has the given EntitiComponentClass
    /// </summary>
    public EntityComponentClass Get<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        // Matches subclasses too, unlike Has, which needs the exact type. Returns null when none
        // is found.
        return components.OfType<EntityComponentClass>().FirstOrDefault();
    }

    /// <summary>
    /// Returns a collection of all entity components with the given
    /// EntitiComponentClass
    /// </summary>
    public IEnumerable<EntityComponentClass> GetAll<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        return components.OfType<EntityComponentClass>();
    }

    /// <summary>
    /// Tests whether the entity has at least one component of exactly the given
    /// EntitiComponentClass
    /// </summary>
    public bool Has<EntityComponentClass>() where EntityComponentClass : EntityComponent
    {
        return components.Exists(i => i.GetType() == typeof(EntityComponentClass));
    }

    public virtual void BindConfiguration(EntityConfiguration cfg)
    {
        this.cfg = cfg;
    }

    /// <summary>
    /// Configures the entity. The class implementing the method should load given
    /// configuration settings and apply then to the entity resulting in the entity
    /// being properly building according to the settings.
    /// </summary>
    public virtual void Configure(EntityConfiguration cfg)
    {
        // Copies the config's tag array by reference; changing the config's tags afterwards shows
        // through.
        tags = cfg.tags;
        id = cfg.id;
        this.cfg = cfg;
        outterEntityId = cfg.outterEntityId;
    }

    /// <summary>
    /// Sets all contents of components of the old one to current one as well as
    /// properties. Requires the old one to be of the same, specialized class.
    /// </summary>
    public virtual void ApplyState(Entity other)
    {
    }

    /// <summary>
    /// Raises OnStateChanged; EntityList forwards it to its filter listeners.
    /// </summary>
    protected void StateChanged()
    {
        LangUtils.InvokeEvent(OnStateChanged, this);
    }
}
