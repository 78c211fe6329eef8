/*
 * Unity component whose one public field links its GameObject to an Actor.
 */
using UnityEngine;


public class ActorIdentifier : MonoBehaviour
{
    public Actor actor;
}
