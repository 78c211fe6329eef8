using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.AssetMapping;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Loads assets by their asset path ("Assets/Configs/TextAssets/store.xml"). The path is first
	/// mapped by the AssetMapper; then the downloaded bundles are searched, the last added first,
	/// and an asset that none of them holds comes from the game's own Assets folder.
	/// </summary>
	public static class AssetBundles
	{
		/// <summary>
		/// Folders of the downloaded bundles; each holds assets under their asset paths.
		/// </summary>
		private static List<string> _bundleFolders = new List<string>();

		public static Object Load(string assetPath)
		{
			string path = AssetMapper.Instance.Map(assetPath);
			for (int i = _bundleFolders.Count - 1; i >= 0; i--)
			{
				string file = Path.Combine(_bundleFolders[i], path);
				if (File.Exists(file))
				{
					return Resources.LoadAssetAtPath(Path.GetFullPath(file), typeof(Object));
				}
			}
			return Resources.LoadAssetAtPath(path, typeof(Object));
		}

		internal static void SetBundleFolders(IEnumerable<string> folders)
		{
			_bundleFolders = new List<string>(folders);
		}
	}
}
