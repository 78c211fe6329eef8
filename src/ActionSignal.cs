/// <summary>
/// Action that finishes only when some caller invokes FireSignal.
/// </summary>
public class ActionSignal : GameAction
{
    public ActionSignal()
    {
    }

    public void FireSignal()
    {
        Finish();
    }
}
