using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Language helpers: null-safe event raising, list filling, field overriding, enum parsing and
/// the packed dictionary strings the analytics data is saved in. Every method is also an
/// extension, so "handler.InvokeEvent(x)" and "list.AddCollection(other)" work as well.
/// </summary>
public static class LangUtils
{
	/// <summary>
	/// Separates the pairs of a packed dictionary; the packed form never holds ';', because
	/// callers join several packed dictionaries with it.
	/// </summary>
	private const char PACK_PAIR_SEPARATOR = ',';

	private const char PACK_KEY_SEPARATOR = '=';

	//////////////////////////////////////////////////
	// Events
	//////////////////////////////////////////////////

	// An event without subscribers is null; raising it then does nothing.

	public static void InvokeEvent(this Action handler)
	{
		if (handler != null)
			handler();
	}

	public static void InvokeEvent<T>(this Action<T> handler, T arg)
	{
		if (handler != null)
			handler(arg);
	}

	public static void InvokeEvent<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
	{
		if (handler != null)
			handler(arg1, arg2);
	}

	public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
	{
		if (handler != null)
			handler(arg1, arg2, arg3);
	}

	public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> handler, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
	{
		if (handler != null)
			handler(arg1, arg2, arg3, arg4);
	}

	//////////////////////////////////////////////////
	// Collections
	//////////////////////////////////////////////////

	/// <summary>
	/// Appends every element of the collection to the list; a null collection adds nothing.
	/// </summary>
	public static void AddCollection<T>(this List<T> list, IEnumerable<T> collection)
	{
		if (collection != null)
			list.AddRange(collection);
	}

	/// <summary>
	/// Appends every element of the array to the list; a null array adds nothing.
	/// </summary>
	public static void AddArray<T>(this List<T> list, T[] array)
	{
		if (array != null)
			list.AddRange(array);
	}

	//////////////////////////////////////////////////
	// Values
	//////////////////////////////////////////////////

	/// <summary>
	/// Logs the message as an error when the object is missing; the object is returned either way.
	/// </summary>
	public static T Assert<T>(T obj, string message) where T : class
	{
		if (obj == null)
			Debug.LogError(message);
		return obj;
	}

	/// <summary>
	/// Takes other's value only when it is set, so an unset field of an overriding profile keeps
	/// the value already there.
	/// </summary>
	public static void Override<T>(ref T target, T other) where T : class
	{
		if (other != null)
			target = other;
	}

	/// <summary>
	/// Parses an enum value by name ignoring case, so the XML names "sector" and "hit" give SECTOR
	/// and HIT. An unknown name throws.
	/// </summary>
	public static T StringToEnum<T>(string value)
	{
		return (T)Enum.Parse(typeof(T), value.Trim(), true);
	}

	/// <summary>
	/// Returns the text between the first opening bracket and the next closing one after it, so
	/// "Gate [north]" with "[" and "]" gives "north". Empty when either bracket is missing.
	/// </summary>
	public static string ExtractSubtringInBrackets(string str, string openBracket, string closeBracket)
	{
		int start = str.IndexOf(openBracket);
		if (start < 0)
			return string.Empty;
		start += openBracket.Length;
		int end = str.IndexOf(closeBracket, start);
		if (end < 0)
			return string.Empty;
		return str.Substring(start, end - start);
	}

	/// <summary>
	/// Packs the dictionary as "key=value,key=value". Keys and values must not hold ',', '=' or
	/// ';'.
	/// </summary>
	public static string PackDictionaryToString<TValue>(Dictionary<string, TValue> dictionary)
	{
		StringBuilder str = new StringBuilder();
		foreach (KeyValuePair<string, TValue> pair in dictionary)
		{
			if (str.Length > 0)
				str.Append(PACK_PAIR_SEPARATOR);
			str.Append(pair.Key);
			str.Append(PACK_KEY_SEPARATOR);
			str.Append(Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture));
		}
		return str.ToString();
	}

	/// <summary>
	/// Reverses PackDictionaryToString, turning each value text into a value with parse. An empty
	/// string gives an empty dictionary.
	/// </summary>
	public static Dictionary<string, TValue> UnPackDictionaryFromString<TValue>(string packed, Func<string, TValue> parse)
	{
		Dictionary<string, TValue> result = new Dictionary<string, TValue>();
		if (string.IsNullOrEmpty(packed))
			return result;
		foreach (string pair in packed.Split(PACK_PAIR_SEPARATOR))
		{
			int separator = pair.IndexOf(PACK_KEY_SEPARATOR);
			result[pair.Substring(0, separator)] = parse(pair.Substring(separator + 1));
		}
		return result;
	}
}
