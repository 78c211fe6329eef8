/// <summary>
/// Synchronous action that calls Overtake on the mine with the map context and finishes within the
/// same Start call.
/// </summary>
public class MapAction_OvertakeMine : GameAction
{
    MapContext _ctx;
    MapMine _mine;
    public MapAction_OvertakeMine(MapContext ctx, MapMine mine)
    {
        _ctx = ctx;
        _mine = mine;
    }

    public override void Start()
    {
        base.Start();
        _mine.Overtake(_ctx);
        Finish();
    }
}
