/*
 * Holds an animation name and a time; the merge constructor takes each value from other when it is
 * set or when there is no origin.
 */
using UnityEngine;

public class ActorAnimationProfile
{
	public string animationName = "idle1";
	public float time = 0;

	public ActorAnimationProfile(ActorAnimationProfile origin, ActorAnimationProfile other)
	{
		// A NaN time counts as unset: other.time of NaN with origin.time of 0.5 gives 0.5. An
		// empty name likewise falls back to the origin's.
		this.time = (!float.IsNaN(other.time) || null == origin) ? other.time : origin.time;
		this.animationName = (0 < other.animationName.Length || null == origin) ? other.animationName : origin.animationName;
	}
	
	public ActorAnimationProfile(string animationName, float time)
	{
		this.time = time;
		this.animationName = animationName;
	}

	public ActorAnimationProfile()
	{}

}
