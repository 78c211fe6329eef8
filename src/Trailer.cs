/*
 * Adds a TrailRenderer with the configured widths, lifetime and material each time the component
 * is enabled, and destroys it when disabled, so every enable starts a fresh trail.
 */
using UnityEngine;

public class Trailer : MonoBehaviour
{
	public Material trailMaterial;

	protected TrailRenderer _trailer;

	public float  startWidth = 1.0f;
	public float  endWidth = 1.0f;
	public float  time = 1.0f;

	void OnEnable()
	{
		_trailer = gameObject.AddComponent<TrailRenderer>();
		if (_trailer == null)
			return;

		_trailer.castShadows    = false;
		_trailer.receiveShadows = false;
		_trailer.startWidth = startWidth;
		_trailer.endWidth   = endWidth;
		_trailer.time       = time;
        _trailer.material   = trailMaterial;
	}

	void OnDisable()
    {
        if (_trailer != null)
        {
		    Destroy(_trailer);
		    _trailer = null;
        }
	}
}
