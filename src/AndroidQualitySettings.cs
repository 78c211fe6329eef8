using UnityEngine;

/// <summary>
/// The performance tier of the device, judged once from its memory and processor count: Tier_0
/// for the weakest devices (under 512 MB or a single core) up to Tier_4 (2 GB and more). A device
/// that reports no memory size is Unknown.
/// </summary>
public static class AndroidQualitySettings
{
	private static bool _known;
	private static AndroidQuality _quality;

	public static AndroidQuality Quality
	{
		get
		{
			if (!_known)
			{
				_quality = Evaluate(SystemInfo.systemMemorySize, SystemInfo.processorCount);
				_known = true;
			}
			return _quality;
		}
	}

	private static AndroidQuality Evaluate(int memoryMB, int processors)
	{
		if (memoryMB <= 0)
		{
			return AndroidQuality.Unknown;
		}
		if (memoryMB < 512 || processors < 2)
		{
			return AndroidQuality.Tier_0;
		}
		if (memoryMB < 1024)
		{
			return AndroidQuality.Tier_1;
		}
		if (memoryMB < 1536)
		{
			return AndroidQuality.Tier_2;
		}
		if (memoryMB < 2048)
		{
			return AndroidQuality.Tier_3;
		}
		return AndroidQuality.Tier_4;
	}
}
