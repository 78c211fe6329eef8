/*
 * Runs the end of a won dungeon, with the constructor queuing every step: block input, turn off
 * hero colliders, enable god mode, loot, a pause, the FINISH_COMBAT checkpoint and the reward. An
 * extra walk-out follows for the tutorial intro, and finally the player is routed to the next
 * screen. Start only fades the music and runs the queue.
 */
using UnityEngine;

public class DungeonAction_ProcessOutroStage : ActionSequence
{
    DungeonContext _ctx;

    public DungeonAction_ProcessOutroStage(DungeonContext ctx, OutroStage outroStage)
    {
        _ctx = ctx;
        // Captured by the reward callback and read by the last step. The reward action calls back
        // before it finishes, so routing sees the player's choice, and the value stays Close when
        // the outro is forced.
        WinLoseDialog.Result resultWinLose = WinLoseDialog.Result.Close;
		// In the tutorial intro the reward dialog is skipped and the fixed pause is dropped.
		bool isDelayBeforeWinDialog = _ctx.app.coreCtx.isTutorialIntro;
		Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));
        Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
            a.GetView().ForceCollider(false);
        }));
        Add(new ActionCall(() => {
            _ctx.processes.Get<ActorsResolver>().godMode = true;
        }));
		Add(new DungeonAction_Loot(_ctx,isDelayBeforeWinDialog));
		if (!isDelayBeforeWinDialog) {
			Add (new ActionDelaySec (_ctx.app.conf.combat.delayBeforeWinDialog));
		}
        Add(new DungeonAction_CollectCombatStatistics(_ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));
		Add(new DungeonAction_OutroReward(_ctx, isDelayBeforeWinDialog, (result) => resultWinLose = result));
        if (isDelayBeforeWinDialog)
        {
            Add(new DungeonAction_OutroTransition(_ctx));
        }
        
        Add(new ActionCall(() =>
            {
                // A tutorial at STAGE_5_UI is removed before the isTutorial check. That check then
                // decides between advancing the tutorial and routing by the dialog result.
                if (_ctx.app.coreCtx.isTutorial && _ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_5_UI)
                    _ctx.app.coreCtx.RemoveTutorial();

                if (_ctx.app.coreCtx.isTutorial)
                {
                    _ctx.app.NextTutorialStage();
                }
                else
                {
                    switch (resultWinLose)
                    {
                        // Close and BackToMap both return to the map.
                        case WinLoseDialog.Result.Close:
                            HandleBackToMap();
                            break;
                        case WinLoseDialog.Result.BackToMap:
                            HandleBackToMap();
                            break;
                        case WinLoseDialog.Result.GoToStore:
                            HandleGoToStore();
                            break;
                        case WinLoseDialog.Result.GoToHeroes:
                            HandleGoToHeroes();
                            break;
                        case WinLoseDialog.Result.GoToInventory:
                            HandleGoToInventory();
                            break;
                    }
                }
            }
        ));
    }

    public override void Start()
    {
        _ctx.app.soundManager.StopMusicSoft(1);
        base.Start();
    }

    private void HandleGoToStore()
    {
        _ctx.app.SwitchToStoreScreenFromDungeon();
    }

    private void HandleGoToHeroes()
    {
        _ctx.app.SwitchToHeroesScreenFromDungeon();
    }

    private void HandleBackToMap()
    {
        _ctx.app.SwitchToMapScreenFromDungeon();
    }

    private void HandleGoToInventory()
    {
        _ctx.app.SwitchToInventoryScreenFromDungeon();
    }
}
