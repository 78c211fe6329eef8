// Stand-in for the Unity engine: EngineHost, what the player program, the tests and the UI stand-in use to drive the engine (assets folder, scenes, frames, input, reset).
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_AssetsRoot;
		static string s_PersistentDataPath;

		// folder that holds "Assets/"
		public static string AssetsRoot
		{
			get
			{
				if (s_AssetsRoot == null) s_AssetsRoot = FindAssetsRoot();
				return s_AssetsRoot;
			}
			set { s_AssetsRoot = value; }
		}

		public static string PersistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "zenmetor", "persistent");
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set
			{
				s_PersistentDataPath = value;
				PlayerPrefs.Forget();
			}
		}

		static string FindAssetsRoot()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return d.FullName;
			}
			return Directory.GetCurrentDirectory();
		}

		// build() makes the scene's root GameObjects
		public static void RegisterScene(string name, Action build) { World.RegisterScene(name, build); }

		// what Application.LoadLevel(name) does: destroys the objects not kept by DontDestroyOnLoad, then builds the scene
		public static void LoadScene(string name) { World.LoadNow(name, false); }

		// one frame: input, Start, Update, Invoke, coroutines, LateUpdate, Destroy at frame end; Time advances by deltaTime
		public static void Step(float deltaTime) { World.Step(deltaTime); }

		// the device sends the app to the background (true) or back to the front (false): OnApplicationPause to every script
		// the game called Application.Quit
		public static bool QuitRequested { get { return Application.s_Quitting; } }

		public static void Pause(bool pause) { World.SendToAll("OnApplicationPause", pause); }

		// the device closes the app: OnApplicationQuit to every script, once (not again after the game's Application.Quit)
		public static void Quit()
		{
			if (Application.s_Quitting) return;
			Application.s_Quitting = true;
			World.SendToAll("OnApplicationQuit", null);
		}

		// one finger, which is also mouse button 0; each call is seen in its own frame
		public static void TouchBegin(Vector2 p) { Input.QueueTouch(Input.EventKind.Begin, p); }
		public static void TouchMove(Vector2 p) { Input.QueueTouch(Input.EventKind.Move, p); }
		public static void TouchEnd(Vector2 p) { Input.QueueTouch(Input.EventKind.End, p); }

		// Input.GetKeyDown/GetKey see the key in the next frame, GetKeyUp in the frame after
		public static void KeyPress(KeyCode key) { Input.QueueKey(key); }

		// the Java side of AndroidJNI: a static void method of a Java class ("com.x.Y", "Method") that CallStaticVoidMethod reaches
		public static void RegisterJavaStaticMethod(string className, string methodName, Action<jvalue[]> handler)
		{
			AndroidJNI.s_StaticMethods[className.Replace('/', '.') + "." + methodName] = handler;
		}

		// forgets every object, scene, input and time
		public static void Reset()
		{
			World.Reset();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			PlayerPrefs.Forget();
			Application.Reset();
			Resources.Reset();
		}
	}
}
