// Stand-in for the Unity engine: Application (levels built from the scenes registered with EngineHost, paths, platform, URLs printed, log callbacks).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		English = 10
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;
		static int s_TargetFrameRate = -1;
		internal static bool s_Quitting;
		static SystemLanguage s_SystemLanguage = SystemLanguage.English;
		static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// This stub always reports Android, whatever it runs on. Unity reports the platform that
		/// is actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string unityVersion { get { return "4.0.0f7"; } }
		public static string loadedLevelName { get { return World.s_LoadedLevelName; } }
		public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }

		public static SystemLanguage systemLanguage { get { return s_SystemLanguage; } set { s_SystemLanguage = value; } }

		public static NetworkReachability internetReachability { get { return s_Reachability; } set { s_Reachability = value; } }

		public static string dataPath { get { return Path.Combine(EngineHost.AssetsRoot, "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(EngineHost.AssetsRoot, "Assets", "StreamingAssets"); } }

		public static void LoadLevel(string name) { World.RequestLoad(name, false, false); }

		public static void LoadLevel(int index) { World.RequestLoad(SceneName(index), false, false); }

		public static void LoadLevelAdditive(string name) { World.RequestLoad(name, true, false); }

		public static void LoadLevelAdditive(int index) { World.RequestLoad(SceneName(index), true, false); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return World.RequestLoad(levelName, false, true); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return World.RequestLoad(levelName, true, true); }

		static string SceneName(int index)
		{
			if (index < 0 || index >= World.s_Scenes.Count) return "#" + index;
			return World.s_Scenes[index].Key;
		}

		public static void Quit()
		{
			if (s_Quitting) return;
			s_Quitting = true;
			Console.Out.WriteLine("Application.Quit");
			World.SendToAll("OnApplicationQuit", null);
		}

		/// <summary>
		/// This stub only prints the URL. Unity opens it, for example in a web browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL: " + url); }

		/// <summary>
		/// This stub only prints the file name, writes no image and ignores superSize. Unity saves
		/// a PNG enlarged by superSize.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) { Console.Out.WriteLine("Application.CaptureScreenshot: " + filename); }

		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		internal static void DispatchLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = s_LogCallback;
			if (cb != null) cb(condition, stackTrace, type);
		}

		internal static void Reset()
		{
			s_LogCallback = null;
			s_TargetFrameRate = -1;
			s_Quitting = false;
			s_SystemLanguage = SystemLanguage.English;
			s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}
}
