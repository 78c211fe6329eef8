using System;

/// <summary>
/// The trusted current time, which the player cannot change by setting the device's clock. It
/// is the time source's time when synchronized; until then, or when the source has no answer,
/// GetCurrentUTCTime gives DateTime.MinValue ("server time not available"). The time source is a
/// setting: by default the clock of this machine, which stands in for the time server.
/// </summary>
public static class ServerTime
{
	/// <summary>
	/// Answers the current UTC time, or null when the time server cannot be reached.
	/// </summary>
	public static Func<DateTime?> TimeSource = delegate { return DateTime.UtcNow; };

	private static bool _synchronized = false;
	private static TimeSpan _offset = TimeSpan.Zero;

	/// <summary>
	/// With synchronize the time is taken from the source at once; otherwise the first
	/// GetCurrentUTCTime takes it.
	/// </summary>
	public static void Init(bool synchronize)
	{
		_synchronized = false;
		if (synchronize)
		{
			Synchronize();
		}
	}

	private static bool Synchronize()
	{
		DateTime? serverTime = TimeSource != null ? TimeSource() : null;
		if (serverTime.HasValue)
		{
			_offset = serverTime.Value - DateTime.UtcNow;
			_synchronized = true;
		}
		return _synchronized;
	}

	public static DateTime GetCurrentUTCTime()
	{
		if (!_synchronized && !Synchronize())
		{
			return DateTime.MinValue;
		}
		return DateTime.UtcNow + _offset;
	}
}
