/*
 * Anything that can report a Vector3 position through GetPosition.
 */
using UnityEngine;

public interface IPositionHandler
{
	Vector3 GetPosition();
}
