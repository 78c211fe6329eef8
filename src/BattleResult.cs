/*
 * Battle outcomes; Invalid is zero and so is the enum's default value.
 */
using UnityEngine;

public enum BattleResult
{
	Invalid,
	Win,
	Lose,
	Cancel
}
