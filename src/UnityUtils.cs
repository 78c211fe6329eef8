using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene helpers: finding children by name, making and filling nodes, visibility and the
/// conversions between the game cameras and the UI camera.
/// </summary>
public static class UnityUtils
{
	//////////////////////////////////////////////////
	// Finding
	//////////////////////////////////////////////////

	/// <summary>
	/// Searches the whole hierarchy below the object, depth first, for a child with the name; the
	/// object itself is not a candidate. Inactive children are skipped unless includeInactive is
	/// set, but their own children are still searched. Returns null when nothing matches.
	/// </summary>
	public static GameObject FindChild(GameObject parent, string name)
	{
		return FindChild(parent, name, false);
	}

	public static GameObject FindChild(GameObject parent, string name, bool includeInactive)
	{
		Transform found = FindTransform(parent.transform, name, includeInactive);
		return (found != null) ? found.gameObject : null;
	}

	public static Transform FindTransform(Transform parent, string name)
	{
		return FindTransform(parent, name, false);
	}

	public static Transform FindTransform(Transform parent, string name, bool includeInactive)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name && (includeInactive || child.gameObject.active))
				return child;

			Transform found = FindTransform(child, name, includeInactive);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Looks through every active object of the scene, so it is slow; the first object with the
	/// name is returned, or null.
	/// </summary>
	public static GameObject FindObjectInSceneLong(string name)
	{
		foreach (Transform node in Object.FindObjectsOfType(typeof(Transform)))
		{
			if (node.name == name)
				return node.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Returns the component of the type on the object, adding one when there is none yet.
	/// </summary>
	public static T GetComponent<T>(GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
			component = go.AddComponent<T>();
		return component;
	}

	/// <summary>
	/// The scene path from the root, "Root/Child/Node", in the form GameObject.Find takes.
	/// </summary>
	public static string GetPath(Transform node)
	{
		string path = node.name;
		for (Transform it = node.parent; it != null; it = it.parent)
		{
			path = it.name + "/" + path;
		}
		return path;
	}

	//////////////////////////////////////////////////
	// Creating and destroying
	//////////////////////////////////////////////////

	public static GameObject CreateEmptyChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		ResetTransform(child.transform);
		return child;
	}

	/// <summary>
	/// Returns the root object with the name, making an empty one at the origin when the scene has
	/// none.
	/// </summary>
	public static GameObject GetOrCreateRootNode(string name)
	{
		GameObject root = GameObject.Find("/" + name);
		if (root == null)
			root = new GameObject(name);
		return root;
	}

	/// <summary>
	/// Makes a copy of the prefab under the parent, keeping the prefab's local position, rotation
	/// and scale relative to its new parent.
	/// </summary>
	public static GameObject InstantiatePrefabAsChild(GameObject parent, GameObject prefab, string name)
	{
		return AttachAsChild(parent, prefab, (GameObject)Object.Instantiate(prefab), name);
	}

	/// <summary>
	/// Like InstantiatePrefabAsChild, but the copy comes from GameObjectCache, so it must go back
	/// with GameObjectCache.Destroy.
	/// </summary>
	public static GameObject InstantiatePrefabAsChildCached(GameObject parent, GameObject prefab, string name)
	{
		return AttachAsChild(parent, prefab, GameObjectCache.Instantiate(prefab), name);
	}

	private static GameObject AttachAsChild(GameObject parent, GameObject prefab, GameObject instance, string name)
	{
		instance.name = name;
		Transform t = instance.transform;
		t.parent = parent.transform;
		t.localPosition = prefab.transform.localPosition;
		t.localRotation = prefab.transform.localRotation;
		t.localScale = prefab.transform.localScale;
		return instance;
	}

	/// <summary>
	/// Destroys the object if there is one and clears the reference.
	/// </summary>
	public static void DestroyGameObjectSafely(ref GameObject go)
	{
		if (go != null)
		{
			Object.Destroy(go);
		}
		go = null;
	}

	public static void ResetTransform(Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	//////////////////////////////////////////////////
	// Visibility
	//////////////////////////////////////////////////

	/// <summary>
	/// Shows or hides the object with all its children through their renderers and colliders: a
	/// hidden object takes no input but stays active, so its scripts still start and update (a
	/// dialog hides its root, then shows and animates its parts, its buttons hooked up in Start).
	/// </summary>
	public static void SetVisible(this GameObject go, bool visible)
	{
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) r.enabled = visible;
		foreach (Collider c in go.GetComponentsInChildren<Collider>(true)) c.enabled = visible;
	}

	public static bool GetVisible(this GameObject go)
	{
		Renderer r = go.GetComponentInChildren<Renderer>();
		return r != null && r.enabled;
	}

	/// <summary>
	/// Every renderer of the object and its children, hidden ones included.
	/// </summary>
	public static List<Renderer> GetAllRenderers(this GameObject go)
	{
		return new List<Renderer>(go.GetComponentsInChildren<Renderer>(true));
	}

	//////////////////////////////////////////////////
	// Coordinates
	//////////////////////////////////////////////////

	/// <summary>
	/// Name of the scene's UI camera object.
	/// </summary>
	private const string UI_CAMERA_NAME = "UICamera";

	/// <summary>
	/// Turns a world position seen by the game camera into the UI camera's world space, at the
	/// same viewport point and depth. Points behind the game camera are mirrored in front of it.
	/// </summary>
	public static Vector3 GameToUI(Camera gameCamera, Vector3 position)
	{
		Vector3 viewport = gameCamera.WorldToViewportPoint(position);
		if (viewport.z < 0)
		{
			viewport = -viewport;
		}
		Camera uiCamera = GameObject.Find(UI_CAMERA_NAME).GetComponent<Camera>();
		return uiCamera.ViewportToWorldPoint(viewport);
	}

	/// <summary>
	/// Ground position of a world point: (x, z), the height dropped.
	/// </summary>
	public static Vector2 CutYAxis(Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	/// <summary>
	/// The vector multiplied by the scale component by component.
	/// </summary>
	public static Vector3 VectorScale(this Vector3 v, Vector3 scale)
	{
		return new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);
	}

	/// <summary>
	/// (x, y) of a screen point, the depth dropped.
	/// </summary>
	public static Vector2 VectorCut(Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}
