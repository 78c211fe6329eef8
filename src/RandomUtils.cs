using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random picks and rolls, all drawn from UnityEngine.Random.
/// </summary>
public static class RandomUtils
{
	/// <summary>
	/// Any element of the list with equal chance; the list must not be empty.
	/// </summary>
	public static T GetElement<T>(IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Draws without repeats: the buffer holds the elements not drawn yet, and each call takes a
	/// random one out of it. An empty buffer is refilled from source first, so with refill set the
	/// draws run through all of source before any element comes again. With refill cleared an
	/// empty buffer yields the default value.
	/// </summary>
	public static T GetUniqueElement<T>(ref List<T> buffer, IList<T> source)
	{
		return GetUniqueElement(ref buffer, source, true);
	}

	public static T GetUniqueElement<T>(ref List<T> buffer, IList<T> source, bool refill)
	{
		if (buffer == null)
		{
			buffer = new List<T>();
		}
		if (buffer.Count == 0)
		{
			if (!refill)
			{
				return default(T);
			}
			buffer.AddRange(source);
		}
		int index = Random.Range(0, buffer.Count);
		T element = buffer[index];
		buffer.RemoveAt(index);
		return element;
	}

	/// <summary>
	/// True with the given chance, 0..1; a NaN chance is never true.
	/// </summary>
	public static bool RaffleOff(float chance)
	{
		return Random.value < chance;
	}

	/// <summary>
	/// True with the given chance in percent, 0..100.
	/// </summary>
	public static bool RaffleOffPercent(float percent)
	{
		return RaffleOff(percent / 100.0f);
	}

	/// <summary>
	/// Picks an index by the weights, which should add up to 1 (see Normalize); with weights 0.5,
	/// 0.3, 0.2 index 1 comes three times in ten. Returns -1 when the roll falls past the last
	/// weight, as it does for an empty list or all-zero weights.
	/// </summary>
	public static int RaffleOff(IList<float> weights)
	{
		float roll = Random.value;
		float sum = 0;
		for (int i = 0; i < weights.Count; i++)
		{
			sum += weights[i];
			if (weights[i] > 0 && roll < sum)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Scales the weights to add up to 1, so 2, 1, 1 gives 0.5, 0.25, 0.25. All-zero weights stay
	/// zero.
	/// </summary>
	public static List<float> Normalize(IList<float> weights)
	{
		float sum = 0;
		foreach (float w in weights)
		{
			sum += w;
		}
		List<float> result = new List<float>(weights.Count);
		foreach (float w in weights)
		{
			result.Add(sum > 0 ? w / sum : 0);
		}
		return result;
	}

	/// <summary>
	/// Splits the amount into the given number of random positive parts that add up to it, for
	/// example 10 into 3 could give 4, 1, 5. Fewer parts come back when the amount is smaller than
	/// the count, since no part is empty.
	/// </summary>
	public static List<int> Divide(int amount, int parts)
	{
		List<int> result = new List<int>();
		parts = Mathf.Min(parts, amount);
		if (parts <= 0)
		{
			return result;
		}

		// Cuts at parts-1 distinct points in 1..amount-1 give parts pieces of at least 1.
		List<int> cuts = new List<int>();
		List<int> points = new List<int>();
		for (int i = 1; i < amount; i++)
		{
			points.Add(i);
		}
		for (int i = 0; i < parts - 1; i++)
		{
			int index = Random.Range(0, points.Count);
			cuts.Add(points[index]);
			points.RemoveAt(index);
		}
		cuts.Sort();

		int last = 0;
		foreach (int cut in cuts)
		{
			result.Add(cut - last);
			last = cut;
		}
		result.Add(amount - last);
		return result;
	}
}
