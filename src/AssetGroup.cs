using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of assets that stand for one another across groups, as the AssetMapper uses them: each
/// entry names an asset and gives this group's asset path for it (e.g. the English and the German
/// picture of a sign share the name, each group holding its own path). It is in the global
/// namespace, where App and IAssetGroupLoader find it.
/// </summary>
public class AssetGroup : ScriptableObject
{
	[Serializable]
	public class Entry
	{
		public string name;
		public string path;
	}

	public List<Entry> entries = new List<Entry>();

	/// <summary>
	/// This group's path for the named asset, or null.
	/// </summary>
	public string GetPath(string assetName)
	{
		foreach (Entry entry in entries)
		{
			if (entry.name == assetName)
			{
				return entry.path;
			}
		}
		return null;
	}

	/// <summary>
	/// The name under which this group holds the path, or null.
	/// </summary>
	public string GetName(string assetPath)
	{
		foreach (Entry entry in entries)
		{
			if (entry.path == assetPath)
			{
				return entry.name;
			}
		}
		return null;
	}
}
