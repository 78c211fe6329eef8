/*
 * Influence that carries a settable reference to the actor it belongs to.
 */
using UnityEngine;

public interface IInfluenceSatelite : IInfluence
{
	Actor actor { get; set; }
}
