/*
 * Holds public references to an actor and its view, state and autopilot.
 */
using UnityEngine;

public class ActorDebugger : MonoBehaviour 
{
	public Actor actor;
	public Actor.View view;
	public Actor.State state;
	public Actor.Autopilot autopilot;
}
