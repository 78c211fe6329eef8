using System.Collections.Generic;
using System.IO;
using LitJson;

namespace Zenmetor.Localization
{
	/// <summary>
	/// Holds the strings of one locale. A locale's strings file is one JSON object of key to text,
	/// read through StreamGetter by the locale's name (e.g. "en" gives en.json). A key that the
	/// file does not hold comes back as the key itself.
	/// </summary>
	public class LocalizationManager
	{
		private Dictionary<string, string> _strings = new Dictionary<string, string>();
		private string _locale = null;

		public IStreamGetter StreamGetter { get; set; }

		/// <summary>
		/// The locale last passed to Load; null before the first Load.
		/// </summary>
		public string Locale
		{
			get { return _locale; }
		}

		/// <summary>
		/// Replaces the strings with those of the locale. A locale without a strings file leaves
		/// no strings, so every key comes back as itself.
		/// </summary>
		public void Load(string locale)
		{
			_locale = locale;
			_strings = new Dictionary<string, string>();

			Stream stream = StreamGetter != null ? StreamGetter.GetStream(locale) : null;
			if (stream == null)
			{
				return;
			}
			using (StreamReader reader = new StreamReader(stream))
			{
				string text = reader.ReadToEnd();
				if (text.Trim().Length > 0)
				{
					_strings = JsonMapper.ToObject<Dictionary<string, string>>(text);
				}
			}
		}

		public string GetString(string key)
		{
			string text;
			if (key != null && _strings.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}
	}
}
