/*
 * Achievements controller for the UI context, using the context's app.
 */
using UnityEngine;

public class UIAchievementsWindowController : AchievementsWindowController
{
	public UIAchievementsWindowController(UIContext ctx)
		: base(ctx.app, AchievementContext.UI)
	{
	}
}
