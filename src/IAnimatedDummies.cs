using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Play takes times in seconds, while SampleDummyAt takes a normalized time. Dummy names are the
/// keys for GetDummyTransform, DummyExists and onDummyUpdates.
/// </summary>
public interface IAnimatedDummies
{
	// returns animation time of current animated cameras
	float			GetAnimationTime();
	// Plays animation of dummy from "from" time to "to" time (in seconds) when finished invokes a delegate
	// does not invoke any dummy changes, if you want dummy specific callbacks use another play overload
	void 			Play(float from, float to, Action onFinish);
	
	// Overload of play, which calls some delegates for some dummies, which are passed as argument
	void 			Play(float from, float to, Dictionary<string, Action<Transform>> onDummyUpdates, Action onFinished);
	void 			StopPlaying();
	
	// samples position and rotation of dummy at given normalized time and passes it to out variable field
	void 			SampleDummyAt(string dummy, float normalizedTime, out Vector3 position, out Quaternion rotation);
	
	// returns transform pointer to dummy
	Transform 		GetDummyTransform(string dummy);
	
	// returns true if there is dummy of given name in this animated dummies
	bool 			DummyExists(string cameraDummy);
}
