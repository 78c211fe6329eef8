using System;

/// <summary>
/// A set of flags of a [Flags] enum: Set and Reset switch flags on and off, Has tells whether all
/// the given flags are on, Get returns them all.
/// </summary>
public class FlagsWrapper<T> where T : struct
{
	private long _value;

	public FlagsWrapper()
	{
	}

	public FlagsWrapper(T flags)
	{
		_value = ToLong(flags);
	}

	public T Get()
	{
		return (T)Enum.ToObject(typeof(T), _value);
	}

	public void Set(T flags)
	{
		_value |= ToLong(flags);
	}

	/// <summary>
	/// Switches the flags on or off by the given value.
	/// </summary>
	public void Set(T flags, bool on)
	{
		if (on)
			Set(flags);
		else
			Reset(flags);
	}

	public void Reset(T flags)
	{
		_value &= ~ToLong(flags);
	}

	/// <summary>
	/// True when every one of the given flags is on.
	/// </summary>
	public bool Has(T flags)
	{
		long f = ToLong(flags);
		return (_value & f) == f;
	}

	private static long ToLong(T flags)
	{
		return Convert.ToInt64(flags);
	}
}
