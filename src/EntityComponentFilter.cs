/*
 * Keeps a live list of the attached components of one type. The list is filled from an EntityList
 * and then kept current through its attach and detach events.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EntityComponentFilter<ComponentClass> : IEnumerable, IEnumerable<ComponentClass> where ComponentClass : EntityComponent
{
	protected List<ComponentClass> filteredEntities = new List<ComponentClass>();
	
	public EntityComponentFilter(EntityList allEntities)
	{
		allEntities.OnComponentAttached += Handle_ComponentAttached;
		allEntities.OnComponentDetached += Handle_ComponentDetached;
		Handle_PrimaryParse(allEntities);
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public List<ComponentClass> Get()
	{
		return filteredEntities;
	}
	
	protected virtual void Handle_PrimaryParse(EntityList allEntities)
	{
		// The initial empty list is replaced by the list GetAllComponentsOfType returns, and later
		// attach and detach events edit that list.
		filteredEntities = allEntities.GetAllComponentsOfType<ComponentClass>();
	}

	protected void Handle_ComponentAttached(EntityComponent cmp)
	{
		// Components of other types are ignored, and no check is made for an entry already
		// present.
		if (cmp is ComponentClass)
			filteredEntities.Add(cmp as ComponentClass);
	}

	protected void Handle_ComponentDetached(EntityComponent cmp)
	{
		if (cmp is ComponentClass)
			filteredEntities.Remove(cmp as ComponentClass);
	}

	public IEnumerator<ComponentClass> GetEnumerator()
	{
		return filteredEntities.GetEnumerator();
	}
}
