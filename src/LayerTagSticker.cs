using UnityEngine;

/// <summary>
/// Keeps the object and everything below it on one layer, LayerTag, so the camera and lights that
/// cull by that layer see exactly this hierarchy. UpdateHierarchy is called again after children
/// have been added.
/// </summary>
public class LayerTagSticker : MonoBehaviour
{
	public LayerMask LayerTag = 0;

	public void UpdateHierarchy()
	{
		SetLayer(transform, LayerTag.value);
	}

	private static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t)
		{
			SetLayer(child, layer);
		}
	}
}
