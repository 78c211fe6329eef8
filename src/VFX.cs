using UnityEngine;

/// <summary>
/// Attaches visual effects described by VFXRef entries to objects.
/// </summary>
public static class VFX
{
	/// <summary>
	/// Puts a cached copy of the effect's prefab under the target. When the reference names an
	/// attachToNode, that node is looked up from the top of the target's hierarchy and the effect
	/// goes under it instead; a node that is not found leaves the effect on the target. Returns
	/// the effect object, which goes back with GameObjectCache.Destroy, or null when the prefab is
	/// missing.
	/// </summary>
	public static GameObject Add(Transform target, VFXRef vfxRef)
	{
		GameObject prefab = DungeonUtils.LoadFXPrefab(vfxRef);
		if (prefab == null)
			return null;

		Transform parent = target;
		if (!string.IsNullOrEmpty(vfxRef.attachToNode))
		{
			Transform node = UnityUtils.FindTransform(target.root, vfxRef.attachToNode, true);
			if (node != null)
				parent = node;
		}
		return UnityUtils.InstantiatePrefabAsChildCached(parent.gameObject, prefab, prefab.name);
	}
}
