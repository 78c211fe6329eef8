using System.Collections.Generic;

namespace Zenmetor.AssetMapping
{
	/// <summary>
	/// Maps asset paths to their replacements. The tagged groups are the fallback: their paths are
	/// the ones the code asks for. An added group replaces a tagged path with its own path for the
	/// same asset name; the group added last wins. A path that no tagged group holds, or that no
	/// added group replaces, stays as it is.
	/// </summary>
	public class AssetMapper
	{
		private static AssetMapper _instance = null;

		private List<AssetGroup> _taggedGroups = new List<AssetGroup>();
		private List<AssetGroup> _groups = new List<AssetGroup>();

		public static AssetMapper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new AssetMapper();
				}
				return _instance;
			}
		}

		public void Reset()
		{
			_taggedGroups.Clear();
			_groups.Clear();
		}

		/// <summary>
		/// A missing group (null) adds nothing.
		/// </summary>
		public void TagGroup(AssetGroup group)
		{
			if (group != null)
			{
				_taggedGroups.Add(group);
			}
		}

		/// <summary>
		/// Loads the loader's group at once; a group that does not load adds nothing.
		/// </summary>
		public void AddGroup(IAssetGroupLoader loader)
		{
			AssetGroup group = loader.Load();
			if (group != null)
			{
				_groups.Add(group);
			}
		}

		public string Map(string assetPath)
		{
			string assetName = null;
			foreach (AssetGroup tagged in _taggedGroups)
			{
				assetName = tagged.GetName(assetPath);
				if (assetName != null)
				{
					break;
				}
			}
			if (assetName == null)
			{
				return assetPath;
			}
			for (int i = _groups.Count - 1; i >= 0; i--)
			{
				string replacement = _groups[i].GetPath(assetName);
				if (replacement != null)
				{
					return replacement;
				}
			}
			return assetPath;
		}
	}
}
