using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	/// <summary>
	/// The A/B testing parameters that the game sets about this device (e.g. QUALITY = HIGH or
	/// LOW). A content update resolves them into a Resolution, which picks the variants of the
	/// downloadable content.
	/// </summary>
	public static class ABTesting
	{
		public class Parameters
		{
			private Dictionary<string, string> _values = new Dictionary<string, string>();

			/// <summary>
			/// A later Set of the same name replaces the value.
			/// </summary>
			public void Set(string name, string value)
			{
				_values[name] = value;
			}

			public Dictionary<string, string> ToDictionary()
			{
				return new Dictionary<string, string>(_values);
			}
		}

		public static Parameters parameters = new Parameters();
	}
}
