/*
 * Anchors an effect to a Transform and falls back to a fixed world anchor when that Transform's
 * Transmitter is destroyed. The constructor reuses or adds a Transmitter and subscribes to its
 * update and destroy events. Update raises OnTransformationUpdate only when the local-to-world
 * matrix has changed since the last notice. After ConvertToWorld, the getters and SetScale are
 * served by the WorldAnchor snapshot.
 */
using UnityEngine;

public class TransformAnchor : IFxAnchor
{
	private Transform transform;
	private WorldAnchor world;
	private Matrix4x4 lastMatrixUsed;

	public TransformAnchor(Transform transform)
	{
		this.transform = transform;

		var trs = transform.GetComponent<Transmitter>();
		if (trs == null)
			trs = transform.gameObject.AddComponent<Transmitter>();
		trs.OnUpdate += Update;
		trs.OnComponentDestroy += ConvertToWorld;
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public Vector3 GetWorldPosition()
	{
		if (world != null)
			return world.GetWorldPosition();

		return transform.position;
	}

	public Vector3 GetScale()
	{
		if (world != null)
			return world.GetScale();

		return transform.localScale;
	}

	public Quaternion GetWorldRotation()
	{
		if (world != null)
			return world.GetWorldRotation();

		return transform.rotation;
	}

	public void SetScale(Vector3 value)
	{
		if (world != null)
			world.SetScale(value);
		else 
			transform.localScale = value;
	}

	public void ConvertToWorld()
	{
		// The snapshot is taken before transform is cleared, so the world anchor keeps the last
		// position, rotation and scale.
		world = new WorldAnchor(transform);
		Release();
		transform = null;
	}

	public void Release()
	{
		// Only the OnUpdate subscription is removed here.
		if(transform != null)
		{
			Transmitter trs = transform.GetComponent<Transmitter>();
			if (trs != null)
				trs.OnUpdate -= Update;
		}
	}

	public event System.Action OnTransformationUpdate;

	public void Update()
	{
		// lastMatrixUsed starts as the all-zero matrix, so the first call notifies unless the
		// transform's matrix is also all zero.
		if (transform.localToWorldMatrix != lastMatrixUsed)
		{
			LangUtils.InvokeEvent(OnTransformationUpdate);
			lastMatrixUsed = transform.localToWorldMatrix;
		}
	}
}
