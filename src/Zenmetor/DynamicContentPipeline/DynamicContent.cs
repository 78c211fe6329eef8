using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using LitJson;
using Zenmetor.ABTesting;
using Zenmetor.AssetBundles;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Brings the game's downloadable content up to date before the game starts: it reads the
	/// content index from the content server, tells about newer builds of the game, puts the
	/// A/B tested config files in place and downloads the asset bundles that the index lists,
	/// then calls OnSuccess, or OnFail when a download fails. The callbacks come on the frame
	/// loop.
	///
	/// The address given to Init names the production server, which is never contacted: the
	/// content comes from ContentServer, a folder on this machine or an http(s) URL (by default
	/// the environment variable ZENMETOR_CONTENT_SERVER). With no content server configured an
	/// update succeeds with nothing to update.
	///
	/// The server holds index.json and the files that it names:
	/// { "buildTag": "...",
	///   "binaries": { "minimumVersion": "1.0.0", "latestVersion": "1.1.0", "updateURL": "..." },
	///   "files": { "StoreOverrideUrls": [ { "when": "QUALITY=LOW", "file": "storeOverride_low.xml" }, { "file": "storeOverride.xml" } ] },
	///   "bundles": [ { "file": "configs.zip", "version": "2", "when": "QUALITY=HIGH" } ] }
	/// A bundle is a zip of assets under their asset paths ("Assets/Configs/..."). A game version
	/// below minimumVersion is a forced update, one below latestVersion an available update; for
	/// each file the first variant whose condition holds is taken.
	/// </summary>
	public static class DynamicContent
	{
		private enum Step
		{
			Idle,
			Succeed,
			WaitIndex,
			WaitDownloads
		}

		private class Updater : UnityEngine.MonoBehaviour
		{
			private void Update()
			{
				DynamicContent.Advance();
			}
		}

		public const string ContentServerVariable = "ZENMETOR_CONTENT_SERVER";

		/// <summary>
		/// Seconds between two checks for updates.
		/// </summary>
		public static float TimeInterval = 60;

		public static Action OnForcedBinariesUpdate;
		/// <summary>
		/// True from the handler stops the content update (the player leaves for the update);
		/// false lets it go on.
		/// </summary>
		public static Func<bool> OnAvailableBinariesUpdate;
		public static Action OnFail;
		public static Action OnSuccess;

		private static string _contentServer = Environment.GetEnvironmentVariable(ContentServerVariable);

		/// <summary>
		/// Where the content comes from: a folder or a file:// or http(s) URL on this machine;
		/// empty for none.
		/// </summary>
		public static string ContentServer
		{
			get { return _contentServer; }
			set { _contentServer = value; }
		}

		/// <summary>
		/// The address of the production content server given to Init (never contacted).
		/// </summary>
		public static string ServerURL { get; private set; }

		public static IndexInfo AssetBundlesIndexInfo { get; private set; }

		public static Resolution ABTestingResolution { get; private set; }

		private static Step _step = Step.Idle;
		private static Updater _updater = null;
		private static List<DownloadManager.Info> _downloads = new List<DownloadManager.Info>();
		private static List<AssetBundleInfo> _bundles = new List<AssetBundleInfo>();
		private static List<CustomConfigs.DownloadableFile> _defaults = new List<CustomConfigs.DownloadableFile>();
		private static DownloadManager.Info _checkDownload = null;
		private static float _lastCheckTime = float.NegativeInfinity;

		public static void Init(string serverURL)
		{
			ServerURL = serverURL;
		}

		public static float Progress
		{
			get
			{
				if (AssetBundlesIndexInfo == null)
				{
					return 0f;
				}
				if (AssetBundlesIndexInfo.state == IndexInfo.State.Succeeded)
				{
					return 1f;
				}
				if (_downloads.Count == 0)
				{
					return 0f;
				}
				float sum = 0f;
				foreach (DownloadManager.Info download in _downloads)
				{
					sum += download.progress;
				}
				return sum / _downloads.Count;
			}
		}

		private static string CachePath
		{
			get { return Path.Combine(StorageManager.TemporaryCachePath, "DynamicContent"); }
		}

		public static void StartContentUpdate()
		{
			EnsureUpdater();
			_downloads.Clear();
			_bundles.Clear();
			_defaults.Clear();
			ABTestingResolution = new Resolution(Zenmetor.ABTesting.ABTesting.parameters.ToDictionary());
			AssetBundlesIndexInfo = new IndexInfo();
			// Assets come from the game's own folder until this update has unpacked its bundles.
			global::Zenmetor.AssetBundles.AssetBundles.SetBundleFolders(new string[0]);

			if (string.IsNullOrEmpty(ContentServer))
			{
				ABTestingResolution.Ready = true;
				_step = Step.Succeed;
				return;
			}
			AssetBundlesIndexInfo.downloadInfo = DownloadManager.Download(ServerFile("index.json"), Path.Combine(CachePath, "index.json"));
			_downloads.Add(AssetBundlesIndexInfo.downloadInfo);
			_step = Step.WaitIndex;
		}

		/// <summary>
		/// Reads the index again, at most once every TimeInterval seconds and not while an update
		/// runs, and tells about newer builds of the game.
		/// </summary>
		public static void CheckForUpdates()
		{
			if (string.IsNullOrEmpty(ContentServer) || _step != Step.Idle || _checkDownload != null)
			{
				return;
			}
			float now = UnityEngine.Time.realtimeSinceStartup;
			// A clock that went back (the engine restarted) counts as a full interval.
			if (now >= _lastCheckTime && now - _lastCheckTime < TimeInterval)
			{
				return;
			}
			_lastCheckTime = now;
			EnsureUpdater();
			_checkDownload = DownloadManager.Download(ServerFile("index.json"), Path.Combine(CachePath, "check.json"));
		}

		private static void EnsureUpdater()
		{
			if (_updater == null)
			{
				UnityEngine.GameObject go = new UnityEngine.GameObject("DynamicContent");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_updater = go.AddComponent<Updater>();
			}
		}

		private static string ServerFile(string name)
		{
			Uri uri;
			if (Uri.TryCreate(ContentServer, UriKind.Absolute, out uri) && !uri.IsFile)
			{
				return ContentServer.TrimEnd('/') + "/" + name;
			}
			string folder = (uri != null && uri.IsFile) ? uri.LocalPath : ContentServer;
			return Path.Combine(folder, name);
		}

		private static void Advance()
		{
			AdvanceCheck();
			switch (_step)
			{
				case Step.Succeed:
					Succeed();
					break;

				case Step.WaitIndex:
					if (AssetBundlesIndexInfo.downloadInfo.state == DownloadManager.Info.State.Failed)
					{
						Fail();
					}
					else if (AssetBundlesIndexInfo.downloadInfo.state == DownloadManager.Info.State.Downloaded)
					{
						ReadIndex();
					}
					break;

				case Step.WaitDownloads:
					bool done = true;
					foreach (DownloadManager.Info download in _downloads)
					{
						if (download.state == DownloadManager.Info.State.Failed)
						{
							Fail();
							return;
						}
						done = done && download.state == DownloadManager.Info.State.Downloaded;
					}
					if (done)
					{
						try
						{
							UnpackBundles();
							// the default of a file without a variant may come from a bundle
							foreach (CustomConfigs.DownloadableFile file in _defaults)
							{
								WriteDefault(file);
							}
						}
						catch (Exception e)
						{
							UnityEngine.Debug.LogError("DynamicContent: cannot unpack asset bundles: " + e.Message);
							Fail();
							return;
						}
						Succeed();
					}
					break;
			}
		}

		private static void AdvanceCheck()
		{
			if (_checkDownload == null || !_checkDownload.isDone)
			{
				return;
			}
			DownloadManager.Info check = _checkDownload;
			_checkDownload = null;
			if (check.state != DownloadManager.Info.State.Downloaded)
			{
				return;
			}
			JsonData index;
			try
			{
				index = JsonMapper.ToObject(File.ReadAllText(check.destination));
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("DynamicContent: bad content index: " + e.Message);
				return;
			}
			CheckBinaries(index);
		}

		private static void ReadIndex()
		{
			JsonData index;
			try
			{
				index = JsonMapper.ToObject(File.ReadAllText(AssetBundlesIndexInfo.downloadInfo.destination));
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("DynamicContent: bad content index: " + e.Message);
				Fail();
				return;
			}
			ABTestingResolution.Ready = true;
			AssetBundlesIndexInfo.BuildTag = Text(index, "buildTag");

			_step = Step.Idle;
			if (CheckBinaries(index))
			{
				return;
			}

			foreach (CustomConfigs.DownloadableFile file in CustomConfigs.Files)
			{
				string variant = PickVariant(Get(Get(index, "files"), file.name));
				if (variant != null)
				{
					_downloads.Add(DownloadManager.Download(ServerFile(variant), file.localPath));
				}
				else
				{
					_defaults.Add(file);
				}
			}

			JsonData bundles = Get(index, "bundles");
			if (bundles != null && bundles.IsArray)
			{
				foreach (JsonData bundle in bundles)
				{
					if (!ABTestingResolution.Matches(Text(bundle, "when")))
					{
						continue;
					}
					AssetBundleInfo info = new AssetBundleInfo();
					info.Filename = Text(bundle, "file");
					info.Version = Text(bundle, "version");
					info.Folder = Path.Combine(CachePath, "bundles", Path.GetFileNameWithoutExtension(info.Filename));
					string archive = Path.Combine(CachePath, info.Filename);
					if (UnpackedVersion(info) == info.Version && info.Version.Length > 0)
					{
						info.downloadInfo = new DownloadManager.Info(ServerFile(info.Filename), archive);
						info.downloadInfo.state = DownloadManager.Info.State.Downloaded;
					}
					else
					{
						info.downloadInfo = DownloadManager.Download(ServerFile(info.Filename), archive);
					}
					_downloads.Add(info.downloadInfo);
					_bundles.Add(info);
				}
			}
			AssetBundlesIndexInfo.assetBundleInfo = _bundles.ToArray();
			_step = Step.WaitDownloads;
		}

		/// <summary>
		/// True when the content update stops here for a newer build.
		/// </summary>
		private static bool CheckBinaries(JsonData index)
		{
			JsonData binaries = Get(index, "binaries");
			if (binaries == null)
			{
				return false;
			}
			ForcedUpdate.updateURL = Text(binaries, "updateURL");
			Version current = ParseVersion(Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion);
			Version minimum = ParseVersion(Text(binaries, "minimumVersion"));
			Version latest = ParseVersion(Text(binaries, "latestVersion"));
			if (current != null && minimum != null && current < minimum)
			{
				if (OnForcedBinariesUpdate != null)
				{
					OnForcedBinariesUpdate();
				}
				return true;
			}
			if (current != null && latest != null && current < latest && OnAvailableBinariesUpdate != null)
			{
				return OnAvailableBinariesUpdate();
			}
			return false;
		}

		private static string PickVariant(JsonData variants)
		{
			if (variants == null)
			{
				return null;
			}
			if (variants.IsString)
			{
				return (string)variants;
			}
			if (variants.IsArray)
			{
				foreach (JsonData variant in variants)
				{
					if (ABTestingResolution.Matches(Text(variant, "when")))
					{
						return Text(variant, "file");
					}
				}
			}
			return null;
		}

		private static void WriteDefault(CustomConfigs.DownloadableFile file)
		{
			UnityEngine.TextAsset asset = global::Zenmetor.AssetBundles.AssetBundles.Load(file.defaultAssetPath) as UnityEngine.TextAsset;
			if (asset != null)
			{
				StorageManager.WriteToLocation(file.localPath, file.localPath, asset.bytes);
			}
			else if (File.Exists(file.localPath))
			{
				File.Delete(file.localPath);
			}
		}

		private static string UnpackedVersion(AssetBundleInfo info)
		{
			string versionFile = Path.Combine(info.Folder, ".version");
			return File.Exists(versionFile) ? File.ReadAllText(versionFile) : null;
		}

		private static void UnpackBundles()
		{
			List<string> folders = new List<string>();
			foreach (AssetBundleInfo info in _bundles)
			{
				if (UnpackedVersion(info) != info.Version || info.Version.Length == 0)
				{
					if (Directory.Exists(info.Folder))
					{
						Directory.Delete(info.Folder, true);
					}
					ZipFile.ExtractToDirectory(info.downloadInfo.destination, info.Folder);
					File.WriteAllText(Path.Combine(info.Folder, ".version"), info.Version);
					File.Delete(info.downloadInfo.destination);
				}
				folders.Add(info.Folder);
			}
			global::Zenmetor.AssetBundles.AssetBundles.SetBundleFolders(folders);
		}

		private static void Succeed()
		{
			_step = Step.Idle;
			AssetBundlesIndexInfo.state = IndexInfo.State.Succeeded;
			if (OnSuccess != null)
			{
				OnSuccess();
			}
		}

		private static void Fail()
		{
			_step = Step.Idle;
			AssetBundlesIndexInfo.state = IndexInfo.State.Failed;
			if (OnFail != null)
			{
				OnFail();
			}
		}

		private static JsonData Get(JsonData data, string key)
		{
			if (data == null || !data.IsObject || !data.ContainsKey(key))
			{
				return null;
			}
			return data[key];
		}

		private static string Text(JsonData data, string key)
		{
			JsonData value = Get(data, key);
			return value == null ? string.Empty : value.ToString();
		}

		private static Version ParseVersion(string text)
		{
			Version version;
			return Version.TryParse(text, out version) ? version : null;
		}
	}
}
