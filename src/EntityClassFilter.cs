/*
 * Keeps a live list of the entities of one type, optionally narrowed by a predicate, in step with
 * an EntityList. The constructor fills the list from the current entities and then subscribes to
 * add and remove events, so the list follows later changes. With a predicate it also listens to
 * filter-update events, which add or drop an entity whose match has changed. Get returns the list
 * itself, so callers see later changes and can alter it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntityClassFilter<EntityClass> : IEnumerable, IEnumerable<EntityClass> where EntityClass : Entity
{
	private List<EntityClass> filteredEntities;
	private Func<EntityClass, bool> predicate;
	
	public EntityClassFilter(EntityList allEntities)
	{
		Init(allEntities);
	}
	
	public EntityClassFilter(EntityList allEntities, Func<EntityClass, bool> predicate)
	{
		this.predicate = predicate;
		Init(allEntities);

		// Filter updates are subscribed only when a predicate exists, because Handle_UpdateFilter
		// calls the predicate without checking it for null.
		if (this.predicate != null)
			allEntities.OnUpdateFilters += Handle_UpdateFilter;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	private void Init(EntityList allEntities)
	{
		Handle_PrimaryParse(allEntities);
		allEntities.OnEntityAdded += Handle_EntityAdded;
		allEntities.OnEntityRemoved += Handle_EntityRemoved;
	}
	
	public List<EntityClass> Get()
	{
		return filteredEntities;
	}

	protected virtual void Handle_PrimaryParse(EntityList allEntities)
	{
		// Copies all entities of the type first, then replaces the list with the matching subset
		// when a predicate is set.
		filteredEntities = new List<EntityClass>(allEntities.GetAll<EntityClass>());
		if (predicate != null)
			filteredEntities = filteredEntities.FindAll(e => predicate(e));
	}

	protected virtual void Handle_EntityAdded(Entity baseEntity)
	{
		var entity = baseEntity as EntityClass;
		if (entity != null)
		{
			if (predicate == null || predicate(entity))
				filteredEntities.Add(entity);
		}
	}
	
	protected virtual void Handle_EntityRemoved(Entity baseEntity)
	{
		var entity = baseEntity as EntityClass;
		if (entity != null)
		{
			// Removal does not re-test the predicate: an entity that stopped matching before its
			// update was handled is still in the list.
			filteredEntities.Remove(entity);
		}
	}
	
	protected virtual void Handle_UpdateFilter(Entity baseEntity)
	{
		EntityClass entity = baseEntity as EntityClass;
		if (entity != null)
		{
			// The Contains check keeps an entity from being added twice when repeated updates
			// report it as matching.
			if (!predicate(entity))
				filteredEntities.Remove(entity);
			else if (!filteredEntities.Contains(entity))
				filteredEntities.Add(entity);
		}
	}

	public virtual void Invalidate(Entity baseEntity) {}

	public IEnumerator<EntityClass> GetEnumerator()
	{
		return filteredEntities.GetEnumerator();
	}

	public bool Contains(EntityClass entity)
	{
		return filteredEntities.Contains(entity);
	}
	
	public bool Contains(string entityId)
	{
		// Matches by id and returns false on an empty list.
		return filteredEntities.Exists(i => i.id == entityId);
	}
}
