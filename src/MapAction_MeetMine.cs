/// <summary>
/// Resolves the hero's visit to a mine. Without available server time it shows a dialog and
/// finishes at once. Otherwise it records the mine as last visited. If the mine can be grabbed, it
/// runs MapAction_GrabMineIncome. If the mine is active and the player does not own it, it opens a
/// mission dialog from the mine's active mission, or from its conquer battle id when there is none.
/// It finishes when the chosen child finishes, or at once when neither case applies.
/// </summary>
public class MapAction_MeetMine : GameAction
{
    MapContext _ctx;
    MapMine _mine;

    public MapAction_MeetMine(MapContext ctx, MapMine mine)
    {
        _ctx = ctx;
        _mine = mine;
    }

    public override void Start()
    {
        base.Start();

        if (!_ctx.app.globalTimers.IsTimeAvailable())
        {
            StandardDialog.ShowServerTimeNotAvailableDialog(_ctx.app);
            Finish();
            return;
        }

        _ctx.lastMineVisited = _mine;

        if (_mine.CanBeGrabbed(_ctx))
        {
            var grab = new MapAction_GrabMineIncome(_ctx, _mine);
            grab.OnFinish += (a) => {
                Finish();
            };

            grab.Start();
        }
        else if (!_mine.isOwnedByPlayer && _mine.IsActive(_ctx)) // There can be mines, which player owns now, but are not dominated yet (timer)
        {
            var mission = _ctx.missionManager.GetActiveMissionForMapEntity(_mine);
            MapAction_OpenMissionDialog action;

            if (mission == null)
            {
                action = new MapAction_OpenMissionDialog(_ctx, new BattleInfo(_mine.conquerBattleId));
            }
            else
            {
                action = new MapAction_OpenMissionDialog(_ctx, mission);
            }

            action.OnFinish += (a) => {
                Finish();
            };
            action.Start();
        }
        else
        {
            Finish();
        }
    }
}
