namespace Zenmetor.AssetMapping
{
	/// <summary>
	/// Loads the asset group stored at an asset path, from the downloaded bundles or the game's
	/// assets; null when there is no group there.
	/// </summary>
	public class AssetBundleGroupLoader : IAssetGroupLoader
	{
		private string _assetPath;

		public AssetBundleGroupLoader(string assetPath)
		{
			_assetPath = assetPath;
		}

		public AssetGroup Load()
		{
			return global::Zenmetor.AssetBundles.AssetBundles.Load(_assetPath) as AssetGroup;
		}
	}
}
