using Zenmetor.Localization.StreamGetters;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The game's texts for the current locale, read from Resources/Localization/&lt;locale&gt;.
	/// Until a locale is set the default one (en) is loaded on first use. A key without a text
	/// comes back as the key, so plain English keys show as they are.
	/// </summary>
	public static class Strings
	{
		public const string DefaultLocale = "en";

		private static LocalizationManager _manager = new LocalizationManager()
		{
			StreamGetter = new ResourcesStreamGetter() { BaseDir = "Localization" }
		};

		public static string Locale
		{
			get
			{
				return _manager.Locale;
			}
			set
			{
				if (value != _manager.Locale)
				{
					_manager.Load(value);
				}
			}
		}

		public static string GetString(string key)
		{
			if (_manager.Locale == null)
			{
				_manager.Load(DefaultLocale);
			}
			return _manager.GetString(key);
		}

		public static string GetStringFormat(string key, params object[] args)
		{
			return string.Format(GetString(key), args);
		}
	}
}
