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
		WiiPlayer = 6,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		XBOX360 = 10,
		PS3 = 9,
		Android = 11,
		NaCl = 12,
		LinuxPlayer = 13,
		FlashPlayer = 15
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hugarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		Unknown = 40,
		Hungarian = 18
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;
		static int s_TargetFrameRate = -1;
		static bool s_Quitting;
		static SystemLanguage s_SystemLanguage = SystemLanguage.English;
		static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string unityVersion { get { return "4.0.0f7"; } }
		public static string version { get { return "1.0"; } }
		public static int levelCount { get { return World.s_Scenes.Count; } }
		public static int loadedLevel { get { return World.s_LoadedLevel; } }
		public static string loadedLevelName { get { return World.s_LoadedLevelName; } }
		public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }

		public static SystemLanguage systemLanguage { get { return s_SystemLanguage; } set { s_SystemLanguage = value; } }

		public static NetworkReachability internetReachability { get { return s_Reachability; } set { s_Reachability = value; } }

		public static string dataPath { get { return Path.Combine(EngineHost.AssetsRoot, "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(EngineHost.AssetsRoot, "Assets", "StreamingAssets"); } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetDirectoryName(EngineHost.PersistentDataPath.TrimEnd(Path.DirectorySeparatorChar)), "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) { World.RequestLoad(name, false, false); }

		public static void LoadLevel(int index) { World.RequestLoad(SceneName(index), false, false); }

		public static void LoadLevelAdditive(string name) { World.RequestLoad(name, true, false); }

		public static void LoadLevelAdditive(int index) { World.RequestLoad(SceneName(index), true, false); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return World.RequestLoad(levelName, false, true); }

		public static AsyncOperation LoadLevelAsync(int index) { return World.RequestLoad(SceneName(index), false, true); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return World.RequestLoad(levelName, true, true); }

		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return World.RequestLoad(SceneName(index), true, true); }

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

		public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL: " + url); }

		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 0); }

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
