using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Config files that the content server may give in A/B tested variants. Each content update
	/// puts the variant that the A/B testing resolution picks at the file's local path, or, when
	/// the server has no variant for it, the game's default asset.
	/// </summary>
	public static class CustomConfigs
	{
		public class DownloadableFile
		{
			public string name;
			public string localPath;
			public string defaultAssetPath;
		}

		private static Dictionary<string, DownloadableFile> _files = new Dictionary<string, DownloadableFile>();

		/// <summary>
		/// Registering a name again replaces its paths.
		/// </summary>
		public static void RegisterABTestedDownloadableFile(string name, string localPath, string defaultAssetPath)
		{
			_files[name] = new DownloadableFile() { name = name, localPath = localPath, defaultAssetPath = defaultAssetPath };
		}

		public static IEnumerable<DownloadableFile> Files
		{
			get { return _files.Values; }
		}
	}
}
