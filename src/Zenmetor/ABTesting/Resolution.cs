using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	/// <summary>
	/// The A/B testing parameters as one content update resolved them. It is Ready once the
	/// content index is read (at once when no content server is configured); its values stay
	/// those the update started with.
	/// </summary>
	public class Resolution
	{
		private Dictionary<string, string> _values;

		public bool Ready = false;

		public Resolution(Dictionary<string, string> values)
		{
			_values = values;
		}

		public string Get(string name)
		{
			string value;
			return _values.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// Whether a variant's condition holds: "NAME=VALUE" pairs joined by '&amp;', all of which
		/// must match; an empty condition always holds.
		/// </summary>
		public bool Matches(string condition)
		{
			if (string.IsNullOrEmpty(condition))
			{
				return true;
			}
			foreach (string pair in condition.Split('&'))
			{
				int equals = pair.IndexOf('=');
				string name = equals >= 0 ? pair.Substring(0, equals).Trim() : pair.Trim();
				string value = equals >= 0 ? pair.Substring(equals + 1).Trim() : string.Empty;
				if (Get(name) != value)
				{
					return false;
				}
			}
			return true;
		}
	}
}
