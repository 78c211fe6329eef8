using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list of objects of one base class that can be searched by their concrete classes.
/// </summary>
public class MultiTypedList<T> where T : class
{
	protected List<T> items = new List<T>();

	public virtual void Add<TSub>(TSub item) where TSub : T
	{
		items.Add(item);
	}

	public virtual void Remove<TSub>(TSub item) where TSub : T
	{
		items.Remove(item);
	}

	public virtual void Clear()
	{
		items.Clear();
	}

	/// <summary>
	/// The first item of the class or of a class derived from it, or null.
	/// </summary>
	public TSub Get<TSub>() where TSub : class, T
	{
		return items.OfType<TSub>().FirstOrDefault();
	}

	/// <summary>
	/// All items of the class or of classes derived from it, in the order they were added.
	/// </summary>
	public List<TSub> GetAll<TSub>() where TSub : class, T
	{
		return items.OfType<TSub>().ToList();
	}

	public List<T> GetAll()
	{
		return new List<T>(items);
	}
}
