using UnityEngine;
using Xunit;
using Zenmetor.Localization;

// Localized texts: the game's strings and the boot screen's own.
public class LocalizationTests : EngineTest
{
	[Fact]
	public void LocaleWithoutTextsFallsBackToEnglishAndAMissingKeyComesBackAsItself()
	{
		// As the preload sets the locale: no Chinese replacement ships, so the game reads English.
		App.LoadLocaleMapping("zh-Hans");
		Assert.Equal("en", Strings.Locale);
		Assert.Equal("Rate me", Strings.GetString("IDS_BTN_RATE_ME"));
		Assert.Equal("Party level 7", Strings.GetStringFormat("IDS_HERO_LEVEL_UP_DIALOG_PARTY_LEVEL", 7));
		Assert.Equal("Buy more gems", Strings.GetString("Buy more gems"));
	}

	[Fact]
	public void BootScreenReadsItsOwnStringsAndALocaleWithoutFileGivesTheKeys()
	{
		GameObject root = new GameObject("BootGUI");
		root.active = false;
		BootGUI gui = root.AddComponent<BootGUI>();
		gui.Dlg = new GameObject("Dlg");
		gui.DlgCaption = new GameObject("Caption").AddComponent<SpriteText>();
		gui.DlgMessage = new GameObject("Message").AddComponent<SpriteText>();
		gui.LoadingLabel = new GameObject("Loading").AddComponent<SpriteText>();
		new GameObject("Icon").AddComponent<SimpleSprite>().transform.parent = gui.LoadingLabel.transform;
		gui.DlgBtnLeft = Button("Left");
		gui.DlgBtnRight = Button("Right");
		gui.DlgBtnMiddle = Button("Middle");
		root.active = true;

		Assert.Equal("Epic Heroes", gui.DlgCaption.Text);
		gui.SwitchToForcedUpdateDialog(null);
		Assert.Equal("OK", gui.DlgBtnMiddle.Text);

		LocalizationManager none = new LocalizationManager() { StreamGetter = new Zenmetor.Localization.StreamGetters.ResourcesStreamGetter() { BaseDir = "BootGUI/Localization" } };
		none.Load("xx");
		Assert.Equal("ForcedUpdate", none.GetString("ForcedUpdate"));
	}

	static UIButton Button(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<ButtonProcessor>();
		return go.AddComponent<UIButton>();
	}
}
