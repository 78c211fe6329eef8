using System.IO;
using UnityEngine;

namespace Zenmetor.Localization.StreamGetters
{
	/// <summary>
	/// Reads a strings file as a text asset from a folder of Resources (BaseDir), so the file
	/// ships with the build. Null when there is no such asset.
	/// </summary>
	public class ResourcesStreamGetter : IStreamGetter
	{
		public string BaseDir = string.Empty;

		public Stream GetStream(string name)
		{
			string path = string.IsNullOrEmpty(BaseDir) ? name : BaseDir + "/" + name;
			TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				return null;
			}
			return new MemoryStream(asset.bytes, false);
		}
	}
}
