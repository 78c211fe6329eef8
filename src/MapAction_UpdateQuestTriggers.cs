/*
 * Synchronous action that copies mission and dialog ids from every CueRef reference onto the map
 * quest trigger it names. It then enables that trigger's child trigger only when ShouldBeTriggered
 * holds, and resets the child trigger's occupation.
 */
using System.Collections.Generic;

public class MapAction_UpdateQuestTriggers : GameAction
{
    MapContext _ctx;

    public MapAction_UpdateQuestTriggers(MapContext ctx) {
      _ctx = ctx;
    }

    public override void Start() {
      base.Start();

      List<CueRef> cues = Reference.GetList<CueRef>();
      MapTriggersSpectator triggersSpectator =_ctx.viewProcesses.Get<MapTriggersSpectator>();

      foreach(CueRef cue in cues)
      {
          // Cues without a trigger id, or with neither a completed nor an unlocked mission id, are
          // skipped; so is an id that names no MapQuestTrigger.
          if (string.IsNullOrEmpty(cue.mapTriggerId) || (string.IsNullOrEmpty(cue.completedMissionId) && string.IsNullOrEmpty(cue.unlockedMissionId)))
          {
          continue;
          }
          MapQuestTrigger trigger = _ctx.entities.Get<MapQuestTrigger>(cue.mapTriggerId);
          if (trigger == null)
          {
          continue;
          }

          trigger.unlockedMissionId = cue.unlockedMissionId;
          trigger.completedMissionId = cue.completedMissionId;
          trigger.dialogId = cue.dialogId;

          if (trigger.childTrigger != null) {
              trigger.childTrigger.enabled = trigger.ShouldBeTriggered(_ctx);

              // Occupation is reset only when a MapTriggersSpectator is registered among the view
              // processes.
              if (triggersSpectator != null) {
                  triggersSpectator.ResetTriggerOccupation(trigger.childTrigger);
              }
          }
      }

      Finish();
    }
}
