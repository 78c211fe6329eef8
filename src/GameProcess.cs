/// <summary>
/// Abstract GameAction subtype that adds no members of its own.
/// </summary>
public abstract class GameProcess : GameAction
{
    protected GameProcess()
    {
    }
}
