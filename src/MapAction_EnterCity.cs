/*
 * Handles the hero arriving at a city. At the map stage of the tutorial it only advances the
 * tutorial and saves. Otherwise it opens the city's mission dialog when an unfinished mission
 * exists, or shows a five-second popup saying there are none. Both non-tutorial paths mark the
 * city visited and request a map save before finishing.
 */
using UnityEngine;
using Zenmetor.Localization;

public class MapAction_EnterCity : GameAction 
{
	private MapContext ctx;
	
	private MapCity city;
	
	public MapAction_EnterCity(MapContext ctx, MapCity city)
	{
		this.ctx = ctx;
		this.city = city;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		// The tutorial path returns before the city is marked visited.
		if (ctx.app.coreCtx.isTutorial && ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_3_MAP)
		{
			GameAnalytics.LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent._5_1_MAP_MOVE);
			ctx.app.coreCtx.tutorial.CompleteStage();
			ctx.app.NextTutorialStage();
			ctx.app.Save();
			
			Finish ();
			return;
		}
		
		Mission mission = ctx.missionManager.GetCityMission(city);
		if(mission!=null && !mission.isCompleted)
		{
			MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog(ctx, mission);
			action.Start();

			city.visited = true;
			ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
			
			Finish();
		}
		else
		{
			GameAction a = new BottomPopupAction(new BottomPopupAction.Profile(ctx.app.uiCamera) {title = city.GetCfg().cityCaption, showTime = 5.0f, description = Strings.GetString("IDS_NO_MISSIONS_IN_THE_CITY") } );
			// The popup is registered in the view's action list before it starts.
			ctx.viewActions.Add<GameAction>(a);
			a.Start();

			city.visited = true;
			ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
			
			Finish();
		}
	}
}
