/*
 * Factory contract whose implementers return a GameAction from CreateAction.
 */
using UnityEngine;

public interface ActionCreator
{
	GameAction CreateAction();
}
