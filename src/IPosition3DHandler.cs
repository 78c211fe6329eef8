using UnityEngine;

/// <summary>
/// Something that has a position in the 3D world.
/// </summary>
public interface IPosition3DHandler
{
	/// <summary>
	/// Returns the world position.
	/// </summary>
	Vector3 GetPosition();
}
