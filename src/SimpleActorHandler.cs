/*
 * Holds one actor, which can be set after construction, and serves it as both actor and position.
 */
using UnityEngine;

///<summary>
///Simple handler that retains the actor
///</summary>
public class SimpleActorHandler : IActorHandler, IPositionHandler, IPosition3DHandler
{
  public SimpleActorHandler()
  {
    this.actor = null;
  }

  public SimpleActorHandler(Actor actor)
  {
    this.actor = actor;
  }

  public Actor actor { get; set; }

  public Actor GetActor()
  {
    return actor;
  }

  public Vector3 GetPosition()
  {
    // A dead actor reports Vector3.zero instead of its view position; actor must be set before
    // calling.
    return (actor.isAlive ? actor.GetView().position : Vector3.zero);
  }
}
