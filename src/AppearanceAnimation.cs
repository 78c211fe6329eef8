using System;	// required because Type usage
using UnityEngine;

/// <summary>
/// None is first, so it is the default value.
/// </summary>
public enum AppearanceAnimation
{
	None,		// animations are not active
	Attractive,		// call some funny no-interaction animations
	Simple		// simple animation (for use with intro animations, etc)
}
