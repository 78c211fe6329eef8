/*
 * Holds a fixed world position, rotation and scale for an effect anchor, taken from a vector, a
 * Transform snapshot or explicit values. Only the scale can change afterward, and Release has
 * nothing to free.
 */
using UnityEngine;

class WorldAnchor : IFxAnchor
{
	private Vector3    worldPosition = Vector3.zero;
	private Vector3    scale = Vector3.one;
	private Quaternion worldRotation = Quaternion.identity;

	/// <summary>
	/// Only the position is given, so rotation stays identity and scale stays one.
	/// </summary>
	public WorldAnchor(Vector3 worldPosition)
	{
		this.worldPosition = worldPosition;
    }

	public WorldAnchor(Transform transform)
	{
		this.worldPosition = transform.position;
        this.worldRotation = transform.rotation;
        // Local scale is stored, matching what TransformAnchor.GetScale returned before
        // conversion.
        this.scale = transform.localScale;
	}

	public WorldAnchor(Vector3 worldPosition, Vector3 scale, Quaternion worldRotation)
	{
		this.worldPosition = worldPosition;
        this.scale = scale;
        this.worldRotation = worldRotation;
    }

    public Vector3 GetWorldPosition()
	{
        return worldPosition;
	}

	public Vector3 GetScale()
	{
		return scale;
	}

	public void SetScale(Vector3 value)
	{
		scale = value;
	}

	public void Release()
	{
	}

	public Quaternion GetWorldRotation()
	{
		return worldRotation;
	}
}
