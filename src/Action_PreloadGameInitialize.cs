/// <summary>
/// Sets the string locale and device locale to fixed values. Then it loads the locale mapping and
/// builds reference data from the configs path, finishing within Start.
/// </summary>
public class Action_PreloadGameInitialize : GameAction
{
	public Action_PreloadGameInitialize()
	{
	}

	public override void Start()
	{
		base.Start();
		string text = AJavaTools.DeviceInfo.GetDeviceLocale();
		Zenmetor.Localization.Strings.Locale = "zh-Hans";
		string language = Zenmetor.Localization.Strings.Locale;
		string country = string.Empty;
		language = "zh";
		country = "CN";
		AJavaTools.DeviceInfo.SetDeviceLocale(language, country);
		App.LoadLocaleMapping(Zenmetor.Localization.Strings.Locale);
		Reference.BuildFromPath(App.configsPath, "reference");
		Finish();
	}
}
