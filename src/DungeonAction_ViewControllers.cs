/*
 * Gives room, corridor and transition animation controllers distinct types over the shared
 * animated-dummies bases.
 */
using UnityEngine;

public class CorridorViewController : AnimatedDummies
{
}

public class RoomViewController : AnimatedDummies
{
}

public class TransitionViewController : AnimatedDummiesChain
{
}
