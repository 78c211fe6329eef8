using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shares textures loaded from Resources by path. Every GetTexture must be matched by one
/// ReleaseTexture; the texture is unloaded when the last user releases it.
/// </summary>
public static class Texture2DCache
{
	private class Entry
	{
		public Texture2D texture;
		public int users;
	}

	private static Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

	public static Texture2D GetTexture(string path)
	{
		Entry entry;
		if (!_entries.TryGetValue(path, out entry) || entry.texture == null)
		{
			entry = new Entry() { texture = Resources.Load(path, typeof(Texture2D)) as Texture2D };
			_entries[path] = entry;
		}
		entry.users++;
		return entry.texture;
	}

	/// <summary>
	/// Releasing a path that is not held does nothing.
	/// </summary>
	public static void ReleaseTexture(string path)
	{
		Entry entry;
		if (!_entries.TryGetValue(path, out entry))
			return;

		entry.users--;
		if (entry.users <= 0)
		{
			_entries.Remove(path);
			if (entry.texture != null)
				Resources.UnloadAsset(entry.texture);
		}
	}
}
