/*
 * Anchor for an effect: gives world position, rotation and scale, lets scale be set, and can be
 * released.
 */
using UnityEngine;

public interface IFxAnchor
{
	Vector3 GetWorldPosition();
	Vector3 GetScale();
	Quaternion GetWorldRotation();
	
	void SetScale(Vector3 value);
	
	void Release();
}
