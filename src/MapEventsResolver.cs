/*
 * Turns the hero's entry into area triggers into hero orders. Start subscribes to
 * MapTriggersSpectator's enter event and Release unsubscribes from it. The entity that owns the
 * trigger selects the reaction. Encounters, blocked blockers and quest triggers each build a
 * GameAction and pass it to MapOrdersResolver.ChangeCurrentHeroOrderBy, which replaces the hero's
 * current order. A region entry acts at once.
 */
using UnityEngine;
using System.Linq;

public class MapEventsResolver : GameProcess {

    public MapContext ctx;

    public MapEventsResolver(MapContext ctx) {
        this.ctx = ctx;
    }

    public override void Start() {
        base.Start();
        ctx.viewProcesses.Get<MapTriggersSpectator>().OnHeroEnterAreaTrigger += Handle_AreaTrigger;
    }

    /// <summary>
    /// The type checks are separate ifs, so every matching handler runs. A region also needs a
    /// trigger tagged EnterRegion.
    /// </summary>
    void Handle_AreaTrigger(Trigger trigger) {
        Entity triggerHolder = ctx.entities.GetOutterEntity<Entity>(trigger);
        if (triggerHolder is MapEncounter) {
            Handle_Encounter((triggerHolder as MapEncounter));
        }
        if (triggerHolder is MapBlocker) {
            Handle_Blocker((triggerHolder as MapBlocker));
        }
        if (triggerHolder is MapQuestTrigger) {
            Handle_QuestTrigger((triggerHolder as MapQuestTrigger));
        }
        if (triggerHolder is MapRegion && trigger.tags.Contains("EnterRegion")) {
            Handle_ChangeRegion(triggerHolder as MapRegion);
        }
    }

    /// <summary>
    /// Hides the region's interactive object and flags a full save.
    /// </summary>
    void Handle_ChangeRegion(MapRegion region) {
        MapInteractiveObject interactiveObject = ctx.GetInteractiveObject(region);
        interactiveObject.DisappearFromMap();
        ctx.app.saveFlags.Set( SaveManager.SaveType.All);

    }

    /// <summary>
    /// Wraps the meeting between a lock-input step and an unlock-input step, run in that order as
    /// the new hero order.
    /// </summary>
    public void Handle_Encounter(MapEncounter encounter) {
        GameAction retreatMapEntity = new ActionSequence(
                new MapAction_LockMapInput(ctx),
                new MapAction_MeetEncounter(ctx, encounter),
                new MapAction_UnlockMapInput(ctx)
            );
        ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy(retreatMapEntity);
    }

    /// <summary>
    /// An unblocked blocker does nothing. A blocked one shows a five-second popup built from its
    /// config icon and message.
    /// </summary>
    public void Handle_Blocker(MapBlocker blocker) {
        if (blocker.isBlocked) {
            GameAction popup = new BottomPopupAction(new BottomPopupAction.Profile(ctx.app.uiCamera) {
                heroPortrait = blocker.GetCfg().iconPath,
                title = Zenmetor.Localization.Strings.GetString("IDS_GUARDIAN_MESSAGE_TITLE"),
                showTime = 5f,
                description = blocker.GetCfg().message
            }
                                );
            ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy(popup);
        }
    }

    /// <summary>
    /// The dialog opens and the trigger fires only when the order sequence reaches this call, not
    /// at the moment of entry.
    /// </summary>
    public void Handle_QuestTrigger(MapQuestTrigger questTrigger) {
        GameAction dialog = new ActionCall(()=>{
            OnMapStoryDialog dialogView = OnMapStoryDialog.Show(ctx.app, questTrigger.dialogId);
            dialogView.StartDialog();
            questTrigger.Trigger();   
        });
        ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy(dialog);
    }

    protected override void Release() {
        if (actionState == ActionState.Started) {
            ctx.viewProcesses.Get<MapTriggersSpectator>().OnHeroEnterAreaTrigger -= Handle_AreaTrigger;
        }
        base.Release();
    }
}
