using UnityEngine;

public static class MonoUtils
{
	public static void SetActive(UnityEngine.GameObject o, bool active)
	{
		// SetActiveRecursively changes the object and all its children.
		o.SetActiveRecursively(active);
	}

	public static void SetActive(UnityEngine.Component c, bool active)
	{
		c.gameObject.SetActiveRecursively(active);
	}

	/// <summary>
	/// Any value other than "hard" or "soft" leaves both icons unchanged.
	/// </summary>
	public static void MoneyIcon(string money, GameObject soft, GameObject hard)
	{
		if (money == "hard")
		{
			UnityUtils.SetVisible(soft, false);
			UnityUtils.SetVisible(hard, true);
		}
		else
			if (money == "soft")
		{
			UnityUtils.SetVisible(soft, true);
			UnityUtils.SetVisible(hard, false);
		}
	}

	/// <summary>
	/// Gets the existing component interface.
	/// </summary>
	/// <returns>The existing component interface.</returns>
	/// <param name="obj">Object.</param>
	/// <typeparam name="I">interface</typeparam>
	public static I GetExistingComponentIface<I>(this GameObject obj) where I : class
	{
		return obj.GetComponent(typeof(I)) as I;
	}

	/// <summary>
	/// Gets the component interface.
	/// </summary>
	/// <returns>The component interface.</returns>
	/// <param name="obj">Object.</param>
	/// <typeparam name="I">interface</typeparam>
	public static I GetComponentIface<I>(this GameObject obj) where I : class
	{
		MonoBehaviour[] components = obj.GetComponents<MonoBehaviour>();
		foreach (var component in components)
		{
			if (component is I)
			{
				return component as I;
			}
		}
		return default(I);
	}
	
	/// <summary>
	/// Gets the component interface also in children.
	/// </summary>
	/// <returns>The component interface in children Iterative.</returns>
	/// <param name="obj">Object.</param>
	/// <typeparam name="I">interface</typeparam>
	public static I GetComponentIfaceInChildren<I>(this GameObject obj) where I : class
	{
		var compObject = obj.GetComponentIface<I>();
		if (compObject != null)
			return compObject;
		
		return obj.transform.GetComponentIfaceInChildrenOnly<I>();		
	}
	
	/// <summary>
	/// Gets the component interface in children since no children.
	/// </summary>
	/// <returns>The component interface in children only.</returns>
	/// <param name="transform">Transform.</param>
	/// <typeparam name="I">interface</typeparam>
	public static I GetComponentIfaceInChildrenOnly<I>(this Transform transform) where I : class
	{
		foreach (Transform child in transform)
		{
			var compObject = child.gameObject.GetComponentIface<I>();
			if (compObject != null)
			{
				return compObject;
			}
		}
		
		foreach (Transform child in transform)
		{
			var compObject = child.GetComponentIfaceInChildrenOnly<I>();
			if (compObject != null)
				return compObject;
		}
		
		return default(I);
	}

	/// <summary>
	/// Gets the component interface in children.
	/// </summary>
	/// <returns>The component interface in children.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="components">Components.</param>
	/// <typeparam name="I">interface</typeparam>
	public static int GetComponentIfacesInChildren<I>(this GameObject obj, out MonoBehaviour[] components) where I : class
	{
		components = obj.GetComponentsInChildren<MonoBehaviour>();
		int KEEP_I = components.Length;
		if(KEEP_I != 0)
		{
			int NEXT_I = 0;
			do
			{
				MonoBehaviour component = components[NEXT_I];
				if(component is I)
					++NEXT_I;
				else
					components[NEXT_I] = components[--KEEP_I];
			}
			while(NEXT_I != KEEP_I);
		}
		return KEEP_I;
	}
}
