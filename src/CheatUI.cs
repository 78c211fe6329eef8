using UnityEngine;

public class CheatUI : UIButtonController
{
    public CheatType type;
    public OptionButton optionButton;

    protected override void OnButtonPressed(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            App app = App.Instance();
            SpriteText buttonText = GetComponentInChildren<SpriteText>();
            switch (type)
            {
                case CheatType.EXIT_TO_MAP:
                {
                    if (!app.coreCtx.isTutorial)
                    {
                        app.mapCtx.DungeonFinished(app.dungeonCtx.GetDungeonOutput(BattleResult.Lose));
                        app.SwitchToMapScreenFromDungeon();
                    }
                }
                break;

                case CheatType.MEMORY_SNAPSHOT:
                {
#if MEMORY_DEBUG
                    MemoryPrint.PrintAll();
#endif
                }
                break;

                case CheatType.ABOUT_ENCOUNTER:
                {
                    optionButton.Switch();

                    var assetBundleIndexInfo = Zenmetor.DynamicContentPipeline.DynamicContent.AssetBundlesIndexInfo;
                    string dynamicContentTag = string.Empty;
                    if (assetBundleIndexInfo != null)
                    {
                        dynamicContentTag = assetBundleIndexInfo.BuildTag;
                    }

                    DungeonAction_ShowStandartDialogWnd dlg = new DungeonAction_ShowStandartDialogWnd(
                        app.dungeonCtx, 
                        "Encounter Info",
                        "build tag: " + Zenmetor.UnityBuildSystem.BuildInfo.buildTag + " DC tag: " + dynamicContentTag + "\n" +
                        "scene: " + app.dungeonCtx.currentBattle.sceneId + " encounter: " + app.dungeonCtx.currentBattle.encounterId + "\n" +
                        "room: " + app.dungeonCtx.processes.Get<DungeonFlowResolver>().currentRoomId + " wave: " + app.dungeonCtx.processes.Get<DungeonSpawnResolver>().currentWave + "\n" + 
                        "heroes items: " + "\n" + 
                        app.dungeonCtx.processes.Get<DungeonStatisticsResolver>().GetHeroesItemDebugInfo()
                        );
                    dlg.Start();
                }
                break;
            }
        }
    }

    public class Logger : Zenmetor.Diagnostics.LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("App.Cheats");
        }

        public static void DebugEncounterInfo(DungeonContext ctx)
        {
            ActorsResolver aRes = ctx.processes.Get<ActorsResolver>();
            string sDbg;

            BattleInfo currBattleInfo = ctx.currentBattle;
            sDbg = currBattleInfo.encounterId + ";" + ctx.app.coreCtx.partyLevel;

            foreach (Actor actor in aRes.allHeroes)
            {
                Actor.State state = actor.GetState(); // берём ткущее состояние героя чтобы получить его урон подсчитанный
                sDbg += ";" + state.reference.id + ";"
                    + ActorConfCalculator.GetHeroStateDamage(state.reference, state.conf) + ";"
                    + state.conf.defence + ";" + state.conf.maxHP;

            }

        }
    }

}
