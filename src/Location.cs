using System;
using UnityEngine;

/// <summary>
/// Where an entity stands: position, uniform scale (the radius of areas and triggers) and
/// rotation. rotation is the yaw in degrees, taken from rotation3.
/// </summary>
[Serializable]
public class Location
{
	public Vector3 position = Vector3.zero;
	public float scale = 1f;
	public Quaternion rotation3 = Quaternion.identity;

	public float rotation
	{
		get { return rotation3.eulerAngles.y; }
	}

	public Location()
	{
	}

	public Location(Vector3 position, float scale, Quaternion rotation)
	{
		this.position = position;
		this.scale = scale;
		this.rotation3 = rotation;
	}

	/// <summary>
	/// The transform's world position and rotation; its local x scale is the uniform scale.
	/// </summary>
	public Location(Transform transform)
		: this(transform.position, transform.localScale.x, transform.rotation)
	{
	}

	public Location(Location other)
		: this(other.position, other.scale, other.rotation3)
	{
	}
}
