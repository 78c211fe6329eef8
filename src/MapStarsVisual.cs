/*
 * Sets a progress bar's fill from a star count.
 */
using UnityEngine;

public class MapStarsVisual : MonoBehaviour
{
	public UIProgressBar starsMeter;
	
	public void Initialize(int stars)
	{
		// Four stars give (7 + 171) / 185, about 0.96; zero stars give 7 / 185, about 0.04.
		starsMeter.Value = (7 + stars * 0.25f * 171.0f) / 185.0f;
	}
}
