using Zenmetor.DynamicContentPipeline;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The content index of one content update: the download of the index file, the content's
	/// build tag and the bundles it lists. state is Downloading until every file is in, then
	/// Succeeded or Failed.
	/// </summary>
	public class IndexInfo
	{
		public enum State
		{
			Downloading,
			Failed,
			Succeeded
		}

		public State state = State.Downloading;
		public DownloadManager.Info downloadInfo;
		public AssetBundleInfo[] assetBundleInfo = new AssetBundleInfo[0];
		public string BuildTag = string.Empty;
	}
}
