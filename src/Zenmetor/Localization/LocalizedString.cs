using System;
using System.Xml.Serialization;

namespace Zenmetor.Localization
{
	/// <summary>
	/// A text key kept in a configuration (e.g. a city's caption); it reads as the key's text in
	/// the current locale. In XML it is written as the key alone: &lt;cityCaption&gt;IDS_...&lt;/cityCaption&gt;.
	/// </summary>
	[Serializable]
	public class LocalizedString
	{
		[XmlText]
		public string key = string.Empty;

		public override string ToString()
		{
			return Strings.GetString(key);
		}

		public static implicit operator string(LocalizedString localized)
		{
			return localized == null ? null : localized.ToString();
		}
	}
}
