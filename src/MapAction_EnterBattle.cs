/*
 * Shows the pre-battle dialog for an encounter or mission and routes its result. The choices are:
 * start the battle and switch to the dungeon, close, go back to the mission dialog, or jump to a
 * hero screen. Before a jump to a hero screen, return data with stage 2 is stored in the context,
 * so MapAction_Intro recreates this action when the map is shown again. Close and StartMission
 * unlock map input and finish one frame after the choice.
 */
using System;
using UnityEngine;

public class MapAction_EnterBattle : GameAction
{
	MapContext _ctx;
	BattleInfo? _battle;
	Mission 	_mission;

	public MapAction_EnterBattle( MapContext ctx, BattleInfo? battle, Mission mission )
	{
		_ctx = ctx;
		_battle = battle;
		_mission = mission;
	}

	private void Handle_BattleStart()
	{
		ActionWait1Frame wait = new ActionWait1Frame();
		wait.OnFinish += (a) =>
		{
			_ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();

			Finish();
			// Finish runs before the chosen encounter is stored and the scene switches.
			_ctx.SetChosenEncounterInfo( _battle.Value );
			_ctx.app.SwitchToDungeonFromMap();
		};
		wait.Start();
	}

	private void Handle_DialogClose()
	{
		ActionWait1Frame wait = new ActionWait1Frame();
		wait.OnFinish += (a) =>
		{
			_ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
			
			Finish();
		};
		wait.Start();
	}
	
	private void Handle_Back()
	{
		// A mission takes precedence over the battle when both are set.
		if( _mission != null )
		{
			MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog( _ctx, _mission );
			action.Start();
		}
		else if( _battle != null )
		{
			MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog( _ctx, _battle );
			action.Start();
		}
	}

	private void Handle_BuyHero( string heroId )
	{
		GameAnalytics.LogFlurry_HERO_HIRE_TAP(heroId);
		SwitchToHeroUIScreenFromMap("Packs", heroId);
	}

	private void Handle_TrainHero( string heroId )
	{
		SwitchToHeroUIScreenFromMap("Heroes", heroId);
	}

	private void Handle_SpendPoints( string heroId )
	{
		SwitchToHeroUIScreenFromMap("Skills", heroId);
	}

	/// <summary>
	/// The three hero routes differ only in the screen id: Packs for hiring, Skills for spending
	/// points, Heroes for training or finishing training.
	/// </summary>
	private void SwitchToHeroUIScreenFromMap( string screenId, string heroId )
	{
		UIContextStartUpProfile profile = new UIContextStartUpProfile();
		profile.screenNameToStart = screenId;
		profile.currentClassHeroId = heroId;
		profile.fastExit = true;
		profile.debugStore = false;
		
		_ctx.app.SwitchToUIScreenFromMap( profile );
	}

	protected override void Release ()
	{
		base.Release ();
	}

	private void SetupReturnData()
	{
		MapContext.BattleStartInfo info = new MapContext.BattleStartInfo();
		info.battle = _battle;
		info.mission = _mission;
		info.ctx = _ctx;
		// Stage 2 marks a return to this battle dialog. OpenMissionDialog stores stage 1, and
		// MapAction_Intro tells the two apart by this value.
		info.stage = 2;
		_ctx.battleToResume = info;
	}

	public override void Start ()
	{
		// The battle must hold a value, since its title is read unconditionally. With a mission,
		// the title of its Easy battle and the mission's required hero id replace these defaults.
		string title = _battle.Value.battleRef.title;
		string monsterId = String.Empty;
		if( _mission != null )
		{
			BattleRef mainBattle = _mission.Battles( MissionDifficulty.Easy, false );
			title = mainBattle.title;
			monsterId = _mission.requiredHeroId;
		}

		BattleStartDialog.ShowDialog( _ctx.app.coreCtx, title, monsterId, (result, id) => 
		{
			switch( result )
			{
				case BattleStartDialog.Result.Back:
					Handle_Back();
					break;
				case BattleStartDialog.Result.Close:
					Handle_DialogClose();
					break;
				case BattleStartDialog.Result.StartMission:
					Handle_BattleStart();
					break;
				case BattleStartDialog.Result.BuyHero:
					Handle_BuyHero( id );
					SetupReturnData();
					break;
				case BattleStartDialog.Result.SpendPoints:
					Handle_SpendPoints( id );
					SetupReturnData();
					break;
				case BattleStartDialog.Result.TrainHero:
				// Finishing training is routed the same way as training.
				case BattleStartDialog.Result.FinishTraining:
					Handle_TrainHero( id );
					SetupReturnData();
					break;
				default:
					break;
			}
		});
	}
}
