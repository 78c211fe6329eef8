using System.IO;
using UnityEngine;

// The engine stand-in is global state: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine with its own folder for saved files.
public abstract class EngineTest
{
	static readonly string s_SaveFolder = Directory.CreateTempSubdirectory("zenmetor-test").FullName;

	static EngineTest()
	{
		System.AppDomain.CurrentDomain.ProcessExit += delegate { if (Directory.Exists(s_SaveFolder)) Directory.Delete(s_SaveFolder, true); };
	}

	protected EngineTest()
	{
		EngineHost.Reset();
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
	// ready, then a second more.
	protected static App StartGame(System.Func<App, bool> ready)
	{
		EngineHost.Reset();
		Scenes.RegisterAll();
		EngineHost.LoadScene("Boot");
		for (int i = 0; i < 900 && !(App.IsInitialized() && ready(App.Instance())); i++)
			EngineHost.Step(1 / 30f);
		Frames(30);
		return App.Instance();
	}

	// The shipped reference data, as App.Init builds it.
	protected static void BuildReference()
	{
		if (!Reference.built)
			Reference.BuildFromPath(App.configsPath, "reference");
	}
}
