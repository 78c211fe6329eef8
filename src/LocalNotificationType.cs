using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Local notification categories
/// </summary>
public enum LocalNotificationType
{
	/// <summary>
	/// Values run implicitly from zero, so inserting a member renumbers the ones after it.
	/// </summary>
	HERO,
	MISSION,
	MINE_GRAB,
	MINE_OVERTAKE,
	GENERAL
}
