/*
 * Shows the mission manager's collected and total star counts as text, for example "12/45".
 */
using UnityEngine;
using System;

public class OnMapStarsCounter : MonoBehaviour
{
	public SpriteText counter;
	
	public void Initialize(App app)
	{
		int collected = app.coreCtx.missionManager.starsCollected;
		int totalStars = app.coreCtx.missionManager.totalStarsPresent;
		counter.Text = String.Format("{0}/{1}", collected, totalStars);
	}
}
