/*
 * Static helpers for rotating a 2D vector, an assertion hook removed unless ASSERTION_ENABLED is
 * defined, and a random boolean.
 */
using System;
using UnityEngine;
using System.Diagnostics;

public static class ZenmetorMathUtils
{
	[Conditional("ASSERTION_ENABLED")]
	public static void Assert(bool condition, string message)
	{
	}
	/// <summary>
	/// Rotate a 2D Unity vector.
	/// </summary>
	public static Vector2 RotateVector2(Vector2 v, float phi)
	{
		float cosine = Mathf.Cos(phi);
		float sine = Mathf.Sin(phi);
		return new Vector2(v.x * cosine - v.y * sine, v.x * sine + v.y * cosine);
	}

	public static bool GetRandomBool()
	{
		// The integer overload of Range excludes its upper bound, so this draws 0 or 1.
		return UnityEngine.Random.Range(0, 2) == 1;
	}
}
