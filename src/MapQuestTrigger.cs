/*
 * Map trigger that fires once, when its completed mission is done or its unlocked mission is
 * available. Only wasTriggered is written to XML and restored, while the dialog and mission ids
 * are excluded.
 */
using System.Xml.Serialization;

[System.Serializable]
public class MapQuestTrigger : MapEntity
{
    [XmlIgnore] public string  dialogId;

    [XmlIgnore] public string  completedMissionId;

    [XmlIgnore] public string  unlockedMissionId;

    public bool wasTriggered;

    public bool ShouldBeTriggered(MapContext ctx)
    {
        if (wasTriggered)
            return false;

        // An empty or null id skips the lookup, so that condition cannot fire; with both ids
        // empty, the trigger never fires.
        Mission completedMission = string.IsNullOrEmpty(completedMissionId)
                ? null
                : ctx.missionManager.GetMissionById(completedMissionId);

        Mission unlockedMission = string.IsNullOrEmpty(unlockedMissionId)
                ? null
                : ctx.missionManager.GetMissionById(unlockedMissionId);

        if (completedMission != null && completedMission.isCompleted)
            return true;

        if (unlockedMission != null && unlockedMission.IsAvailable())
            return true;

        return false;
    }

    public override void ApplyState(Entity other)
    {
        MapQuestTrigger restored = other as MapQuestTrigger;
        if (restored != null)
        {
            wasTriggered = restored.wasTriggered;
        }
    }

    public void Trigger()
    {
        wasTriggered            = true;
        // Because wasTriggered was just set to true, this always disables the child trigger.
        childTrigger.enabled    = !wasTriggered;
    }

    [System.Serializable]
    [XmlType("MapQuestTrigger.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }
}
