using Zenmetor.DynamicContentPipeline;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// One bundle of the content index: its file on the content server, its version, the folder
	/// it is unpacked to, and its download (already done when the same version was unpacked before).
	/// </summary>
	public class AssetBundleInfo
	{
		public string Filename;
		public string Version;
		public string Folder;
		public DownloadManager.Info downloadInfo;
	}
}
