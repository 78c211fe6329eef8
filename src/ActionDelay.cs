/*
 * Delay given in milliseconds and passed on in seconds, so 1500 becomes 1.5.
 */
using UnityEngine;

public class ActionDelay : ActionDelaySec
{
	public ActionDelay(float timeMs) : base(timeMs / 1000f)
	{
	}
}
