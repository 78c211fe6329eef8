using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs. Instantiate hands out a free copy when there is one and makes a new
/// one otherwise; Destroy puts a copy back, switched off under the cache's root node, instead of
/// destroying it. Copies made elsewhere are destroyed outright by Destroy. Scripts on the copies
/// learn of being handed out and put back through CachedMonoBehaviour.
/// </summary>
public static class GameObjectCache
{
	private const string ROOT_NODE_NAME = "GameObjectCache";

	/// <summary>
	/// Free copies by prefab.
	/// </summary>
	private static Dictionary<GameObject, List<GameObject>> _freeCopies = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>
	/// The prefab of every copy the cache knows, in use or free.
	/// </summary>
	private static Dictionary<GameObject, GameObject> _prefabsOfCopies = new Dictionary<GameObject, GameObject>();

	private static GameObject _root;

	/// <summary>
	/// A copy at the prefab's own position and rotation.
	/// </summary>
	public static GameObject Instantiate(GameObject prefab)
	{
		return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject copy = TakeFreeCopy(prefab);
		if (copy == null)
		{
			copy = (GameObject)Object.Instantiate(prefab, position, rotation);
			_prefabsOfCopies[copy] = prefab;
			return copy;
		}

		Transform t = copy.transform;
		t.parent = null;
		t.position = position;
		t.rotation = rotation;
		t.localScale = prefab.transform.localScale;
		copy.SetActiveRecursively(true);
		return copy;
	}

	/// <summary>
	/// Makes free copies ahead of use, adding the amount to those already free. A missing prefab
	/// is skipped.
	/// </summary>
	public static void PrecacheGameObject(GameObject prefab)
	{
		PrecacheGameObject(prefab, 1);
	}

	public static void PrecacheGameObject(GameObject prefab, int amount)
	{
		if (prefab == null)
			return;

		for (int i = 0; i < amount; i++)
		{
			GameObject copy = (GameObject)Object.Instantiate(prefab);
			_prefabsOfCopies[copy] = prefab;
			PutBack(prefab, copy);
		}
	}

	/// <summary>
	/// Puts a copy made by the cache back; any other object is destroyed.
	/// </summary>
	public static void Destroy(GameObject copy)
	{
		if (copy == null)
			return;

		GameObject prefab;
		if (_prefabsOfCopies.TryGetValue(copy, out prefab))
			PutBack(prefab, copy);
		else
			Object.Destroy(copy);
	}

	/// <summary>
	/// Puts the copy back as a copy of the given prefab, even when it was made elsewhere.
	/// </summary>
	public static void Destroy(GameObject prefab, GameObject copy)
	{
		if (copy == null)
			return;

		_prefabsOfCopies[copy] = prefab;
		PutBack(prefab, copy);
	}

	/// <summary>
	/// Destroys every copy the cache knows, in use or free, and forgets them; done when a level is
	/// loaded.
	/// </summary>
	public static void Reset()
	{
		foreach (GameObject copy in _prefabsOfCopies.Keys)
		{
			if (copy != null)
				Object.Destroy(copy);
		}
		_prefabsOfCopies.Clear();
		_freeCopies.Clear();
		if (_root != null)
			Object.Destroy(_root);
		_root = null;
	}

	/// <summary>
	/// Destroys every copy of the prefab, in use or free, and forgets them.
	/// </summary>
	public static void Reset(GameObject prefab)
	{
		List<GameObject> copies = new List<GameObject>();
		foreach (KeyValuePair<GameObject, GameObject> pair in _prefabsOfCopies)
		{
			if (pair.Value == prefab)
				copies.Add(pair.Key);
		}
		foreach (GameObject copy in copies)
		{
			_prefabsOfCopies.Remove(copy);
			if (copy != null)
				Object.Destroy(copy);
		}
		_freeCopies.Remove(prefab);
	}

	private static GameObject TakeFreeCopy(GameObject prefab)
	{
		List<GameObject> free;
		if (!_freeCopies.TryGetValue(prefab, out free))
			return null;

		// Copies destroyed with their scene are dropped on the way.
		while (free.Count > 0)
		{
			GameObject copy = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
			if (copy != null)
				return copy;
			_prefabsOfCopies.Remove(copy);
		}
		return null;
	}

	private static void PutBack(GameObject prefab, GameObject copy)
	{
		List<GameObject> free;
		if (!_freeCopies.TryGetValue(prefab, out free))
		{
			free = new List<GameObject>();
			_freeCopies[prefab] = free;
		}
		if (free.Contains(copy))
			return;

		copy.SetActiveRecursively(false);
		copy.transform.parent = Root().transform;
		free.Add(copy);
	}

	private static GameObject Root()
	{
		if (_root == null)
			_root = UnityUtils.GetOrCreateRootNode(ROOT_NODE_NAME);
		return _root;
	}
}
