/*
 * Lets an implementer report whether it currently blocks ability casting.
 */
using UnityEngine;

public interface IActorCastBlock
{
	bool blockAbilityCast { get; }
}
