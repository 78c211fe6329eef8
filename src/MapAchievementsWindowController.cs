/*
 * Achievements controller for the MAP context, using the context's app.
 */
using UnityEngine;

public class MapAchievementsWindowController : AchievementsWindowController
{
	public MapAchievementsWindowController(MapContext ctx)
		: base(ctx.app, AchievementContext.MAP)
	{
	}
}
