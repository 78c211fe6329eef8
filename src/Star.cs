/*
 * Shows or hides the active-star sprite by moving its object between the UI layer and layer 0.
 */
using UnityEngine;

[RequireComponent(typeof(PackedSprite))]
public class Star : MonoBehaviour
{
	public PackedSprite activeStar;
	private int drawLayer;

	void Awake()
	{
		drawLayer = activeStar.drawLayer;
	}

	public void Activate()
	{
		activeStar.gameObject.layer = UIContext.UI_LAYER_ID;
	}

	public void Deactivate()
	{
		activeStar.gameObject.layer = 0;
	}
}
