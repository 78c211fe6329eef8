/*
 * Plays the opening of the map after the view is up. The first queued step reveals fog around the
 * hero and shows every active, attracting encounter, city and mine. Further steps follow: an
 * optional camera pan to the marked mission target, trigger and quest setup, an input unlock, and
 * the resume of any battle or mission dialog left open. In the tutorial, a forced camera lock and
 * a message window are added. Some work happens at once in Start rather than as a step: the
 * tutorial's exclusive token, clearing battleToResume, and the mission manager's map-shown call
 * with a full save request.
 */
using UnityEngine;

public class MapAction_Intro : ActionSequence 
{
	private MapContext ctx;
	
	public MapAction_Intro(MapContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start ()
	{
		Add (new ActionCall (() => 
		{
			// The hero gets radius 1, while each object shown below gets radius 0.
			ctx.fogOfWar.PostMaskCircleBounded(ctx.heroToken.position, 1);
			
			foreach(var interactiveObj in ctx.interactiveObjects)
			{
				// Null entries and entities other than encounters, cities and mines are skipped.
				if( interactiveObj == null ||
					!(interactiveObj.mapEntity is MapEncounter) && 
					!(interactiveObj.mapEntity is MapCity   ) && 
					!(interactiveObj.mapEntity is MapMine   )
				  )
				{
					continue;
				}

                if (interactiveObj.mapEntity.IsActive(ctx) && interactiveObj.mapEntity.ShouldAttract(ctx))
				{
					interactiveObj.AppearOnMap(AppearanceAnimation.None);
					
					if(ctx.fogOfWar!=null && interactiveObj.token!=null)
					{
						ctx.fogOfWar.PostMaskCircleBounded(interactiveObj.token.position, 0);
					}
				}
			}
		}));
		
		// Evaluated once while the steps are built, not when they run.
		bool isInTutorial = ctx.app.coreCtx.isTutorial && ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_3_MAP;
		
		Mission markedMission = ctx.missionManager.GetMarkedMission();
		if(markedMission!=null)
		{
			MapEntity mapEntity = ctx.entities.FindEntityByTags<MapEntity>(markedMission.targetEntityId);
			
			if(mapEntity!=null && mapEntity.childToken!=null)
			{
				// The pan is skipped when a battle or mission is being resumed, since
				// battleToResume is still set at this point. With speed 65, a target 130 units
				// away takes 2 seconds each way.
				if(ctx.battleToResume==null) Add(new MapAction_ScrollCameraToTokenAndBack(ctx, ctx.heroToken, mapEntity.childToken, 65f));
				
				MapInputResolver inputResolver = ctx.viewProcesses.Get<MapInputResolver>();
				if(inputResolver!=null)
				{
					if(isInTutorial)
					{
						// Set immediately, so the exclusive token is in place before any queued
						// step runs.
						inputResolver.SetExclusiveToken(mapEntity.childToken);
					}
				}
			}
		}
		
		Add (new ActionCall (() => ctx.viewProcesses.Get<MapTriggersSpectator>().BeginSpectating()));
		
		Add (new MapAction_UpdateQuestTriggers(ctx));
			
		Add (new ActionWait1Frame ());
		
		// Releases the input lock left in place by MapAction_ActivateView.
		Add (new MapAction_UnlockMapInput (ctx));

		if (ctx.battleToResume != null) {

			// Stage 2 comes from the pre-battle dialog and reopens it. Any other stage reopens the
			// difficulty dialog, by mission if one is set, else by battle.
			if (ctx.battleToResume.stage == 2) {		
				MapAction_EnterBattle action = new MapAction_EnterBattle(ctx.battleToResume.ctx, ctx.battleToResume.battle, ctx.battleToResume.mission);
				Add (action);
			} else if (ctx.battleToResume.mission != null) {
				MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog (ctx.battleToResume.ctx, ctx.battleToResume.mission);
				Add (action);
			} else if (ctx.battleToResume.battle != null) {
				MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog (ctx.battleToResume.ctx, ctx.battleToResume.battle);
				Add (action);
			}
			
			// Cleared while the steps are built, after the marked-mission check has read it; the
			// queued actions already hold the values they need.
			ctx.battleToResume = null;
		}
		
		if (isInTutorial)
		{
			Add(new MapAction_ForcedLockOnToken(ctx, ctx.heroToken));
			
			TutorialAction tutorial = new TutorialAction(new TutorialAction.TutorialWindowParams ( ctx.app.uiCamera ) { title = Zenmetor.Localization.Strings.GetString("IDS_MAP_TUTORIAL_MESSAGE_TITLE"), description = Zenmetor.Localization.Strings.GetString("IDS_MAP_TUTORIAL_MESSAGE_BODY"), autoHide = true, finishinstantly = true });
			ctx.viewActions.Add<TutorialAction>(tutorial);

			// The tutorial window and a call that locks buttons are added together as one step.
			ActionAccord mission_accord = new ActionAccord(tutorial, new ActionCall(() => ButtonProcessor.buttonsLocked = true));
			Add(mission_accord);
		}
		
		Add(new ActionCall(()=>
		                {
		                    PlayHavenHandler.Handle_TutorialFinishedInThisSession();
		                    PlayHavenHandler.Handle_ReturnedFromDungeon();
		                    PlayHavenHandler.Handle_GameLaunch();
		                }));

		// These run now, before any queued step.
		ctx.app.coreCtx.missionManager.OnMapShown();
		ctx.app.saveFlags.Set(SaveManager.SaveType.All);

		base.Start ();
	}
		
	/// <summary>
	/// Shows the rate-me dialog only when the core context asks for it and the quality settings
	/// allow it. On one build type, extra text from a platform string is appended to the body.
	/// </summary>
	private void TryOpenRateMe()
	{
		var core = ctx.app.coreCtx;
		if (core.OpenRateMeDlg() && ctx.app.quality.ShowRateMe)
		{
			var buttons = new System.Collections.Generic.List<DialogButtonData>();

			buttons.Add(new DialogButtonData("rate_me", Zenmetor.Localization.Strings.GetString("IDS_BTN_RATE_ME"), CustomButton.Colour.GREEN, CustomButton.Size.wide));
			buttons.Add(new DialogButtonData("remind_me", Zenmetor.Localization.Strings.GetString("IDS_BTN_RATE_ME_REMIND"), CustomButton.Colour.SEA, CustomButton.Size.wide));

			StandardDialog std;
			if (AJavaTools.Properties.IsBuildGoogle())
			{
				std = StandardDialog.ShowDialog(ctx.app, buttons, 
				                                Zenmetor.Localization.Strings.GetString("IDS_RATE_ME_TITLE"),
				                                Zenmetor.Localization.Strings.GetString("IDS_RATE_ME_TEXT") + " " + AJavaTools.UI.GetString ("you_will_also_receive_5_zenmetor_credits_ex"),
				                                true);
			}
			else
			{
				std = StandardDialog.ShowDialog(ctx.app, buttons, 
				                                Zenmetor.Localization.Strings.GetString("IDS_RATE_ME_TITLE"),
				                                Zenmetor.Localization.Strings.GetString("IDS_RATE_ME_TEXT"),
				                                true);
			}

			if (null != std)
			{
				// The handlers check that the app is still valid before touching the core context.
				// Closing the dialog counts the same as remind me.
				std.ButtonPressed += (id) =>
				{
					if (App.IsValid(ctx.app))
					{
						if ("rate_me" == id)
						{
							core.RateMe();
						}
						else if ("remind_me" == id)
						{
							core.RateMeRemind();
						}
					}
				};
				
				std.OnCloseButtonPressed += () =>
				{
					if (App.IsValid(ctx.app))
					{
						core.RateMeRemind();
					}
				};
			}
		}

	}
}
