/*
 * Alignment values for actors: neutral, enemy, friend or none.
 */
using UnityEngine;

public enum ActorAlignment
{
	NEUTRAL,
	ENEMY,
	FRIEND,
	NONE
}
