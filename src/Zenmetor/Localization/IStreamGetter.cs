using System.IO;

namespace Zenmetor.Localization
{
	/// <summary>
	/// Stream getter interface.
	/// </summary>
	public interface IStreamGetter
	{
		/// <summary>
		/// Gets an xml file as text asset from the specified folder.
		/// </summary>
		Stream GetStream(string name);
	}
}
