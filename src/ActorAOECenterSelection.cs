/*
 * Ways of choosing where an area effect is centred; UNDEF ends the list.
 */
using UnityEngine;

public enum ActorAOECenterSelection
{
	RANDOM_POSITION = 0,
	SCREEN_CENTER,
	RANDOM_TARGET,
	SELF_POSITION,
	TARGET_POSITION,
	UNDEF
}
