/*
 * Forces every given actor's health bar into one ForcingMode and finishes at once. The constructor
 * stores the list reference, so its contents are read only when Start runs.
 */
using System.Collections.Generic;

public class DungeonAction_HealthBarController : GameAction
{
    DungeonContext _ctx;
    HealthBar.ForcingMode _mode;
    IList<Actor> _actors;

    public DungeonAction_HealthBarController(DungeonContext ctx, IList<Actor> actors, HealthBar.ForcingMode mode)
    {
        _mode = mode;
        _actors = actors;
    }

    public override void Start()
    {
        base.Start();
        foreach (Actor actor in _actors)
        {
            actor.GetView().ForceHealthBar(_mode);
        }
        Finish();
    }
}
