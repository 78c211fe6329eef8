using System.IO;
using UnityEngine;

// The engine stand-in is global state: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine with its own folder for saved files.
public abstract class EngineTest
{
	// the engine seeds its Random from the clock, as Unity does; a test's outcome must not hang on it
	const int Seed = 1;

	static readonly string s_SaveFolder = Directory.CreateTempSubdirectory("zenmetor-test").FullName;

	static EngineTest()
	{
		System.AppDomain.CurrentDomain.ProcessExit += delegate { if (Directory.Exists(s_SaveFolder)) Directory.Delete(s_SaveFolder, true); };
	}

	protected EngineTest()
	{
		EngineHost.Reset();
		UnityEngine.Random.seed = Seed;
		if (Directory.Exists(s_SaveFolder))
			Directory.Delete(s_SaveFolder, true);
		EngineHost.PersistentDataPath = s_SaveFolder;
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Step(1 / 30f);
	}

	// Starts the game as the player program does (Boot scene first) and runs it until the App is
	// ready, then two seconds more: the loading splash stays up for at least a second. A new
	// process: no button lock is left from an earlier run's tips.
	protected static App StartGame(System.Func<App, bool> ready)
	{
		EngineHost.Reset();
		ButtonProcessor.ResetLock();
		UnityEngine.Random.seed = Seed;
		Scenes.RegisterAll();
		EngineHost.LoadScene("Boot");
		for (int i = 0; i < 900 && !(App.IsInitialized() && ready(App.Instance())); i++)
			EngineHost.Step(1 / 30f);
		Frames(60);
		return App.Instance();
	}

	// A player past the tutorial, started again: on the map, or on the UI screen he left.
	protected static App ReturningPlayer(string screen = null, System.Action<App> before = null)
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.RemoveTutorial();
		if (before != null)
			before(app);
		if (screen != null)
			app.SetFirstContextToUI(screen);
		app.Save();
		return StartGame(a => screen == null ? a.mapCtx.started : a.uiCtx.started && a.uiCtx.isDone);
	}

	// the app sent to the background and brought back
	protected static void LeaveAndComeBack()
	{
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		Frames(30);
	}

	// a finger's tap where the UI camera shows the object
	protected static void Tap(Component c, int frames = 5)
	{
		Vector3 p = App.Instance().uiCamera.WorldToScreenPoint(c.transform.position);
		EngineHost.TouchBegin(p);
		EngineHost.TouchEnd(p);
		Frames(frames);
	}

	protected static T Shown<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// The shipped reference data, as App.Init builds it.
	protected static void BuildReference()
	{
		if (!Reference.built)
			Reference.BuildFromPath(App.configsPath, "reference");
	}
}
