using System.Collections.Generic;

/// <summary>
/// Generic collection helpers.
/// </summary>
public static class GenericHelper
{
	/// <summary>
	/// Makes sure the dictionary holds an entry for the key, adding a new empty value when it has
	/// none, so dictionary[key] can be used right after.
	/// </summary>
	public static void ExpandDictionary<TKey, TValue>(TKey key, Dictionary<TKey, TValue> dictionary) where TValue : new()
	{
		if (!dictionary.ContainsKey(key))
		{
			dictionary.Add(key, new TValue());
		}
	}
}
