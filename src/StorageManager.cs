using System.IO;

/// <summary>
/// Reads and writes the game's files. A write goes to a temporary file first and then replaces
/// the file, so a failed write never leaves a half-written file; the previous content is kept at
/// the backup path when that differs from the file's own path.
/// </summary>
public static class StorageManager
{
	/// <summary>
	/// Where downloaded configs and content of this build are cached.
	/// </summary>
	public static string TemporaryCachePath
	{
		get { return Application.temporaryCachePath; }
	}

	/// <summary>
	/// The whole file; throws when it cannot be read (e.g. FileNotFoundException).
	/// </summary>
	public static byte[] ReadFromLocation(string path)
	{
		return File.ReadAllBytes(path);
	}

	public static void WriteToLocation(string backupPath, string path, byte[] data)
	{
		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}

		string temporaryPath = path + ".tmp";
		File.WriteAllBytes(temporaryPath, data);

		if (backupPath != path && File.Exists(path))
		{
			File.Copy(path, backupPath, true);
		}
		File.Move(temporaryPath, path, true);
	}
}
