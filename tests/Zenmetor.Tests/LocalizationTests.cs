using Xunit;
using Zenmetor.Localization;

// Localized texts: the game's strings and the boot screen's own (whose dialogs ContentTests reads).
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

		// a locale with no file of texts gives the keys
		LocalizationManager none = new LocalizationManager() { StreamGetter = new Zenmetor.Localization.StreamGetters.ResourcesStreamGetter() { BaseDir = "BootGUI/Localization" } };
		none.Load("xx");
		Assert.Equal("ForcedUpdate", none.GetString("ForcedUpdate"));
	}
}
