/*
 * Tests the Boot scene's content update against a content server that is a temporary folder, made
 * by each test and deleted in `Dispose`. Each test writes the server's `index.json` and any files
 * it names through `Serve`, then boots a fresh engine. It steps frames until a condition holds,
 * giving the download thread real time. The boot screen's dialog is read through `Asking` and its
 * buttons are tapped through the boot camera. The tests cover a store override and a config bundle
 * reaching the shop, forced and optional updates, and a failed download that is retried.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;
using Zenmetor.AssetBundles;
using Zenmetor.DynamicContentPipeline;

// Downloadable content: the Boot scene's content update from a content server folder made by each test.
public class ContentTests : EngineTest, System.IDisposable
{
	readonly string _server = Directory.CreateTempSubdirectory("zenmetor-content").FullName;

	public ContentTests()
	{
		// Each test points the content update at its own folder, so no index is left from another
		// test.
		DynamicContent.ContentServer = _server;
	}

	public void Dispose()
	{
		DynamicContent.ContentServer = null;
		Directory.Delete(_server, true);
	}

	void Serve(string name, string text)
	{
		File.WriteAllText(Path.Combine(_server, name), text);
	}

	// Runs frames until the condition holds, giving the download thread time; the boot screen.
	static BootGUI Run(System.Func<bool> until)
	{
		// Stops after 3000 frames even if the condition never holds. The first 100 frames sleep 2
		// ms each so the download thread can run between steps.
		for (int i = 0; i < 3000 && !until(); i++)
		{
			EngineHost.Step(1 / 30f);
			System.Threading.Thread.Sleep(i < 100 ? 2 : 0);
		}
		return Shown<BootGUI>();
	}

	static BootGUI Boot(System.Func<bool> until)
	{
		EngineHost.Reset();
		Scenes.RegisterAll();
		EngineHost.LoadScene("Boot");
		return Run(until);
	}

	static bool Asking(string message)
	{
		BootGUI gui = Shown<BootGUI>();
		return gui != null && gui.Dlg.active && gui.DlgMessage.Text.StartsWith(message);
	}

	static void Tap(UIButton button)
	{
		// The App's UI camera does not exist yet on the boot screen, so taps are placed with the
		// boot camera.
		Vector3 p = GameObject.Find("BootCamera").GetComponent<Camera>().WorldToScreenPoint(button.transform.position);
		EngineHost.TouchBegin(p);
		EngineHost.TouchEnd(p);
		Frames(3);
	}

	static int Price(string id)
	{
		// Assumes the id names an item shop item; any other kind of item would make the cast
		// throw.
		return ((ItemShopItem)App.Instance().uiCtx.shopConfig.FindItemById(id)).price;
	}

	[Fact]
	public void BundleAndTheABTestedStoreOverrideReachTheShop()
	{
		// this device sets QUALITY=HIGH: the LOW variant is passed over
		Serve("index.json", """{ "buildTag": "dc7", "files": { "StoreOverrideUrls": [ { "when": "QUALITY=LOW", "file": "low.xml" }, { "file": "high.xml" } ] }, "bundles": [ { "file": "configs.zip", "version": "1" } ] }""");
		Serve("low.xml", """<shopOverride><ItemShopItem id="sword_1" price="1" /></shopOverride>""");
		Serve("high.xml", """<shopOverride><ItemShopItem id="sword_1" currency="hard" price="9" /></shopOverride>""");
		string store = File.ReadAllText(Path.Combine(EngineHost.AssetsRoot, App.configsPath, "store.xml"));
		// The zip holds only `store.xml`, under the configs path, with `armor_1`'s price changed
		// from 100 to 333.
		using (ZipArchive zip = ZipFile.Open(Path.Combine(_server, "configs.zip"), ZipArchiveMode.Create))
		using (StreamWriter entry = new StreamWriter(zip.CreateEntry(App.configsPath + "store.xml").Open()))
			entry.Write(store.Replace("prefab=\"armor_1\" currency=\"soft\" price=\"100\"", "prefab=\"armor_1\" currency=\"soft\" price=\"333\""));

		Boot(() => App.IsInitialized() && App.Instance().dungeonCtx.started);
		Assert.Equal("dc7", DynamicContent.AssetBundlesIndexInfo.BuildTag);
		// `sword_1` gets 9 from `high.xml`, `armor_1` gets 333 from the bundle, and `boots_1`
		// keeps its shipped 80.
		Assert.Equal(9, Price("sword_1"));
		Assert.Equal(333, Price("armor_1"));
		Assert.Equal(80, Price("boots_1"));
	}

	[Fact]
	public void VersionBelowTheMinimumStopsTheBootAtTheForcedUpdateDialog()
	{
		// The minimum version here is above the running one, so the boot must not go on.
		Serve("index.json", """{ "binaries": { "minimumVersion": "1.2", "latestVersion": "1.3", "updateURL": "market://epicheroes" } }""");
		BootGUI gui = Boot(() => Asking("A new version of the game is required"));
		// Sixty frames later the dialog is still up, with no loading label and no left button, and
		// the game level was never loaded.
		Frames(60);
		Assert.True(gui.Dlg.active);
		Assert.False(gui.LoadingLabel.gameObject.active);
		Assert.False(gui.DlgBtnLeft.gameObject.active);
		Assert.Equal("market://epicheroes", ForcedUpdate.GetUpdateURL());
		Assert.False(App.IsInitialized());
		Assert.Equal("Boot", UnityEngine.Application.loadedLevelName);
	}

	[Fact]
	public void AvailableUpdateAsksButTheStartGoesOn()
	{
		Serve("index.json", """{ "binaries": { "minimumVersion": "1.0.0", "latestVersion": "1.0.1" } }""");
		Boot(() => Asking("A new version of the game is available"));
		Assert.True(Asking("A new version of the game is available"));
		// The update dialog does not block: the game initializes and the game level loads.
		Run(() => App.IsInitialized());
		Assert.Equal("game", UnityEngine.Application.loadedLevelName);
	}

	[Fact]
	public void FailedUpdateOffersRetryWhichBootsAgain()
	{
		// no index on the server, then a bundle that is not a zip: the connection error dialog each time
		BootGUI gui = Boot(() => Asking(""));
		Assert.Equal("Retry", gui.DlgBtnMiddle.Text);
		Assert.Equal(IndexInfo.State.Failed, DynamicContent.AssetBundlesIndexInfo.state);

		// Even with an index present, a bundle that is not a zip fails the update again.
		Serve("index.json", """{ "bundles": [ { "file": "broken.zip", "version": "1" } ] }""");
		Serve("broken.zip", "not a zip");
		Tap(gui.DlgBtnMiddle);
		// Waits until the download has left `Downloading`, so the `Failed` state checked next is
		// the final one.
		gui = Run(() => Asking("") && DynamicContent.AssetBundlesIndexInfo.state != IndexInfo.State.Downloading);
		Assert.Equal(IndexInfo.State.Failed, DynamicContent.AssetBundlesIndexInfo.state);

		// An index with no bundles or binaries lets the retried boot succeed and initialize the
		// app.
		Serve("index.json", "{}");
		Tap(gui.DlgBtnMiddle);
		Run(() => App.IsInitialized());
		Assert.Equal(IndexInfo.State.Succeeded, DynamicContent.AssetBundlesIndexInfo.state);
	}
}
