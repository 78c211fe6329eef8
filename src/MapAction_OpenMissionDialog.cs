/*
 * Opens the difficulty selection dialog for a mission or for a single battle, whichever the
 * constructor supplied, and stays running until the dialog reports a result. A completed city
 * mission, no target, or a load in progress finishes at once with no dialog. The result either
 * starts MapAction_EnterBattle with the chosen battle, stores stage 1 return data when the player
 * leaves to buy a hero, or does nothing on close.
 */
using Zenmetor.Localization;
using UnityEngine;

public class MapAction_OpenMissionDialog : GameAction
{
	MapContext _ctx;
	Mission _mission;
	BattleInfo? _battle;

    public MapAction_OpenMissionDialog(MapContext ctx, Mission mission)
	{
		_ctx = ctx;
		_mission = mission;
	}
    
    public MapAction_OpenMissionDialog(MapContext ctx, BattleInfo? battle)
	{
		_ctx = ctx;
		_battle = battle;
	}

	public override void Start()
	{
		base.Start ();

		// No dialog is shown while the app is loading.
		if (_ctx.app.loadingNow)
		{
			Finish();
			return;
		}

        if (_mission != null)
        {
            if(_mission.isCityMission)
            {
                if(_mission.isCompleted)
                {
                    Finish();
                }
                else
                {
                    DifficultySelectionDialog.ShowDialog(_ctx.app, _mission, DialogResultHandler );
                }
            }
            else
            {
                DifficultySelectionDialog.ShowDialog(_ctx.app, _mission, DialogResultHandler );
            }
        }
        else if (_battle != null )
        {
            DifficultySelectionDialog.ShowDialog(_ctx.app, _battle.Value, DialogResultHandler );
        }
        else
        {
            Finish();
		}
	}

	private void SetupReturnData()
	{	
		MapContext.BattleStartInfo info = new MapContext.BattleStartInfo();
		info.battle = _battle;
		info.mission = _mission;
		info.ctx = _ctx;
		info.stage = 1;
		// Stage 1 makes MapAction_Intro reopen this dialog, by mission first, else by battle.
		_ctx.battleToResume = info;
	}
	
	private void DialogResultHandler( DifficultySelectionDialog.ResultAction action, BattleInfo? startBattle )
	{
		switch( action)
		{
			case DifficultySelectionDialog.ResultAction.StartBattle:
					// The chosen battle must hold a value. The mission is passed along and is null
					// when the battle constructor was used.
					MapAction_EnterBattle start = new MapAction_EnterBattle( _ctx, startBattle.Value, _mission );
					start.Start();
				break;
			case DifficultySelectionDialog.ResultAction.BuyHero:
				SetupReturnData();
				break;
			case DifficultySelectionDialog.ResultAction.Close:
				break;
		}
		
		// Every result, including values not listed, finishes the action.
		Finish();
	}
}
