// Stands in for the Unity player, the host program: it registers the build's scenes, loads "Boot", runs the frame
// loop at 30 frames a second and feeds the game a device's input, read as lines from standard input (without
// stopping the loop) or from a file of timed inputs. What the game logs is printed by Debug.Log.
//   UnityPlayer [--fresh] [--frames N] [--input FILE] [--fast]
//   --fresh  delete the saved progress first     --frames N  stop after N frames
//   --input  lines "FRAME COMMAND", run at FRAME  --fast  don't wait for real time between frames
// Commands: tap X Y | tapobj NAME | drag X1 Y1 X2 Y2 | dragobj NAME1 NAME2 | key KEYCODE | wait N
//   | list (what can be tapped, and the texts shown) | answer yes | answer no (the device's prompt)
//   | pause | resume (the app goes to the background and back) | quit
// When the player stops (quit, the end of --frames, the game quits) the app quits as on a device: OnApplicationQuit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Program
{
	const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		int frames = -1;
		string inputFile = null;
		bool fresh = false;
		bool fast = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
			else if (args[i] == "--input" && i + 1 < args.Length) inputFile = args[++i];
			else if (args[i] == "--fresh") fresh = true;
			else if (args[i] == "--fast") fast = true;
			else
			{
				Console.Error.WriteLine("usage: UnityPlayer [--fresh] [--frames N] [--input FILE] [--fast]");
				return 2;
			}
		}

		EngineHost.AssetsRoot = RepoRoot();
		if (fresh)
		{
			string saved = EngineHost.PersistentDataPath;
			Directory.Delete(saved, true);
			EngineHost.PersistentDataPath = saved;
		}

		List<KeyValuePair<int, string>> timed = new List<KeyValuePair<int, string>>();
		if (inputFile != null)
		{
			foreach (string line in File.ReadAllLines(inputFile))
			{
				string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 2 && !parts[0].StartsWith("#")) timed.Add(new KeyValuePair<int, string>(int.Parse(parts[0]), parts[1]));
			}
			timed.Sort((a, b) => a.Key.CompareTo(b.Key));
		}

		ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
		Thread reader = new Thread(delegate()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) typed.Enqueue(line);
		});
		reader.IsBackground = true;
		reader.Start();

		Scenes.RegisterAll();
		EngineHost.LoadScene("Boot");

		Queue<string> due = new Queue<string>();
		int next = 0;
		int frame = 0;
		int waitUntil = 0;
		bool quit = false;
		Stopwatch clock = Stopwatch.StartNew();
		long deadline = 0;
		while (!quit && !EngineHost.QuitRequested && (frames < 0 || frame < frames))
		{
			while (next < timed.Count && timed[next].Key <= frame) due.Enqueue(timed[next++].Value);
			while (!quit && frame >= waitUntil)
			{
				string command;
				if (due.Count > 0) command = due.Dequeue();
				else if (!typed.TryDequeue(out command)) break;
				quit = Run(command, frame, ref waitUntil);
			}

			try
			{
				EngineHost.Step(FrameTime);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			frame++;

			// a frame late (a long load) is not made up for
			if (!fast)
			{
				deadline = Math.Max(deadline + (long)(FrameTime * 1000), clock.ElapsedMilliseconds);
				Thread.Sleep((int)Math.Max(0, deadline - clock.ElapsedMilliseconds));
			}
		}
		try
		{
			EngineHost.Quit();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		Console.Out.WriteLine("UnityPlayer: stopped after " + frame + " frames in scene \"" + Application.loadedLevelName + "\"");
		return 0;
	}

	// the folder holding Assets/, above the program
	static string RepoRoot()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return d.FullName;
		}
		return Directory.GetCurrentDirectory();
	}

	// one command; true for quit
	static bool Run(string command, int frame, ref int waitUntil)
	{
		string[] w = command.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return false;
		Console.Out.WriteLine("> " + command.Trim());
		try
		{
			switch (w[0])
			{
				case "tap":
					Tap(new Vector2(float.Parse(w[1]), float.Parse(w[2])));
					break;
				case "tapobj":
					TapObject(command.Trim().Substring(w[0].Length).Trim());
					break;
				case "drag":
					Drag(new Vector2(float.Parse(w[1]), float.Parse(w[2])), new Vector2(float.Parse(w[3]), float.Parse(w[4])));
					break;
				case "dragobj":
					Vector3 from, to;
					if (CameraSeeing(GameObject.Find(w[1]), out from) != null && CameraSeeing(GameObject.Find(w[2]), out to) != null) Drag(from, to);
					else Console.Out.WriteLine("not both seen: " + w[1] + " " + w[2]);
					break;
				case "key":
					EngineHost.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					break;
				case "wait":
					waitUntil = frame + int.Parse(w[1]);
					break;
				case "list":
					foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
					{
						Collider c = (Collider)o;
						// FindObjectsOfType gives active objects only; a disabled collider takes no tap
						if (!c.enabled) continue;
						Vector3 p;
						Camera camera = CameraSeeing(c.gameObject, out p);
						Console.Out.WriteLine("  " + c.gameObject.name + (camera != null ? " at " + p.x + " " + p.y : " (not seen)") + ", world " + c.transform.position);
					}
					foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
					{
						SpriteText t = (SpriteText)o;
						Renderer r = t.GetComponent<Renderer>();
						Vector3 p;
						// a hidden text (its script or renderer off) or one no camera shows is not read
						if (t.Text.Length == 0 || !t.enabled || r != null && !r.enabled || CameraSeeing(t.gameObject, out p) == null) continue;
						Console.Out.WriteLine("  text " + t.gameObject.name + " at " + p.x + " " + p.y + ": " + t.Text.Replace("\n", " | "));
					}
					break;
				case "answer":
					if (w[1] != "yes" && w[1] != "no") throw new ArgumentException("answer yes or answer no");
					if (!AJavaTools.UI.AnswerPrompt(w[1] == "yes")) Console.Out.WriteLine("no prompt is waiting");
					break;
				case "pause":
				case "resume":
					EngineHost.Pause(w[0] == "pause");
					break;
				case "quit":
					return true;
				default:
					Console.Out.WriteLine("unknown command: " + w[0]);
					break;
			}
		}
		catch (Exception e)
		{
			Console.Out.WriteLine("bad command \"" + command.Trim() + "\": " + e.Message);
		}
		return false;
	}

	// the touch begins in one frame and ends in the next
	static void Tap(Vector2 point)
	{
		EngineHost.TouchBegin(point);
		EngineHost.TouchEnd(point);
	}

	// the finger goes down, moves there DragStep pixels a frame, and lifts
	const float DragStep = 4f;

	static void Drag(Vector2 from, Vector2 to)
	{
		int frames = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to) / DragStep));
		EngineHost.TouchBegin(from);
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.TouchMove(Vector2.Lerp(from, to, i / (float)frames));
		}
		EngineHost.TouchEnd(to);
	}

	// a tap where the named object shows, through the nearest-drawn camera that sees it
	static void TapObject(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.Out.WriteLine("no active object \"" + name + "\"");
			return;
		}
		Vector3 p;
		Camera camera = CameraSeeing(go, out p);
		if (camera != null)
		{
			Console.Out.WriteLine("tap " + p.x + " " + p.y + " (" + name + " through " + camera.name + ")");
			Tap(new Vector2(p.x, p.y));
			return;
		}
		Console.Out.WriteLine("no camera sees \"" + name + "\"");
	}

	// the nearest-drawn camera that shows the object on screen, and the screen point
	static Camera CameraSeeing(GameObject go, out Vector3 point)
	{
		point = Vector3.zero;
		if (go == null || Clipped(go)) return null;
		Camera[] cameras = Camera.allCameras;
		Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
		foreach (Camera camera in cameras)
		{
			if ((camera.cullingMask & (1 << go.layer)) == 0) continue;
			point = camera.WorldToScreenPoint(go.transform.position);
			if (point.z < camera.nearClipPlane || point.x < 0 || point.y < 0 || point.x > Screen.width || point.y > Screen.height) continue;
			return camera;
		}
		point = Vector3.zero;
		return null;
	}

	// a scroll list's item outside the list's viewable area is not shown and takes no tap
	static bool Clipped(GameObject go)
	{
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			UIScrollList list = t.GetComponent<UIScrollList>();
			if (list == null) continue;
			Vector3 p = t.InverseTransformPoint(go.transform.position);
			return Mathf.Abs(p.x) > list.viewableArea.x / 2 || Mathf.Abs(p.y) > list.viewableArea.y / 2;
		}
		return false;
	}
}
