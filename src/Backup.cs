using System;

/// <summary>
/// The device's backup of the game's files: DataChanged tells it that the saved data changed, so
/// the next backup takes it. On this machine the request is counted, and whatever stands in for
/// the backup service listens to OnDataChanged.
/// </summary>
public static class Backup
{
	public static event Action OnDataChanged;

	/// <summary>
	/// How many changes were reported.
	/// </summary>
	public static int changeCount = 0;

	public static void DataChanged()
	{
		changeCount++;
		if (OnDataChanged != null)
		{
			OnDataChanged();
		}
	}
}
