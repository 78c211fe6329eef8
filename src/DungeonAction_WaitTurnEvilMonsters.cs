/*
 * Marks every actor on the hero side whose origin team is the monsters as immune to turn-to-evil,
 * then finishes in the same call.
 */
using System.Collections.Generic;

public class DungeonAction_WaitTurnEvilMonsters : GameAction
{
    private DungeonContext ctx = null;
    private List<Actor> _monsters = new List<Actor>();

    public DungeonAction_WaitTurnEvilMonsters(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        
        ActorsResolver resolver = ctx.processes.Get<ActorsResolver>();
        var heroesInArmy = resolver.allHeroes;
        foreach (Actor hero in heroesInArmy)
        {
            // The origin team, not the current team, picks out monsters that now fight among the
            // heroes.
            if (hero.GetState().originTeam == Team.MONSTERS)
            {
                _monsters.Add(hero);
            }
        }
        _monsters.ForEach(m => { m.GetState().immunity.forTurnToEvil = true; });

        Finish();
    }
}
