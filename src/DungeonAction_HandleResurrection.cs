/*
 * Plays the hero revival. DungeonAction_HandleRessurection queues a sequence that blocks input and
 * runs the timed revive logic, the revive effect and the revive sound as one ActionAccord step. It
 * then returns all actors to normal control and restores combat input. The timed logic fires
 * DungeonAction_ResurrectBomb, kills weakened monsters and respawns heroes at the current room's
 * resurrection formation. The bomb and the effect both sit at the midpoint of that formation's
 * first and third spawns, so the formation needs at least three.
 */
using UnityEngine;

public class DungeonAction_HandleRessurection : ActionSequence
{
    DungeonContext _ctx;
    App.Configuration _appConf;
    public DungeonAction_HandleRessurection(DungeonContext ctx)
    {
        _ctx = ctx;
        _appConf = ctx.app.conf;
    }

    /// <summary>
    /// Timeline: wait bombTimeSec, detonate, wait half of resurrectTimeAfterBombSec, kill weak
    /// monsters, wait the other half, respawn heroes blinking, then wait out the blink. With
    /// resurrectTimeAfterBombSec = 2, the kill sweep lands 1 s after the bomb and heroes reappear 1
    /// s later.
    /// </summary>
    GameAction GetResurrectLogicAction()
    {
        ActionSequence seq1 = new ActionSequence();
        seq1.Add(new ActionDelaySec(_appConf.resurrect.bombTimeSec));
        seq1.Add(new DungeonAction_ResurrectBomb(_ctx));
        seq1.Add(new ActionDelaySec(_appConf.resurrect.resurrectTimeAfterBombSec / 2f));
        seq1.Add(new DungeonAction_DoWithAllActors(_ctx, Team.MONSTERS, (a) =>
            {
                // Monsters below 2 hp die unless they are flagged immune for revive.
                if (a.GetState().hp < 2f && !a.GetState().immunity.forRevive)
                {
                    _ctx.processes.Get<ActorsResolver>().KillActor(a);
                }
            }));
        seq1.Add(new ActionDelaySec(_appConf.resurrect.resurrectTimeAfterBombSec / 2f));
        seq1.Add(new DungeonAction_SpawnHeroesAtFormation(_ctx, _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom(), _appConf.resurrect.resurrectBlinkingDurationSec));
        seq1.Add(new ActionDelaySec(_appConf.resurrect.resurrectBlinkingDurationSec));
        return seq1;
    }

    /// <summary>
    /// Steps are only queued here; base.Start, called last, begins running them in order.
    /// </summary>
    public override void Start()
    {
        // Fetched now but used by the last queued step, after input is back to COMBAT.
        CombatInputResolver input = _ctx.processes.Get<CombatInputResolver>();
        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));
        Add(new ActionAccord(
                GetResurrectLogicAction(),
                new DungeonAction_ResurrectEffect(_ctx),
                new ActionCall(() =>
                    {
                        SoundManager.PlaySound("Revive");
                    })
            ));
        // Monsters leave resolver control first, then heroes, and heroes also lose damage
        // immunity.
        Add(new DungeonAction_DoWithAllActors(_ctx, Team.MONSTERS, (a) =>
            {
                a.GetState().underResolverControl = false;
            }));
        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, (a) =>
            {
                a.GetState().underResolverControl = false;
                a.GetState().immunity.forDamage = false;
            }));
        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.COMBAT));
        Add(new ActionCall(() =>
            {
                input.reviveButtons.DeactivateAll();
                input.reviveButtons.SetVisibleAll(true);
            })
        );
        base.Start();
    }
}



public class DungeonAction_ResurrectBomb : GameAction
{
    DungeonContext _ctx;
    public DungeonAction_ResurrectBomb(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        AOE_Bomb bomb = new AOE_Bomb();
        bomb.Init();
        Spawn[] formation = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();
        // Midpoint of spawns 0 and 2, computed as a + (c − a)/2; for x = 0 and x = 4 the bomb sits
        // at x = 2.
        bomb.position = formation[0].GetCfg().location.position + (formation[2].GetCfg().location.position - formation[0].GetCfg().location.position) / 2f;
        bomb.EmmitAction(_ctx.processes.Get<ActorsResolver>(), null, 1);
        CamShaker.ShakeIfExist(1.5f, 0.4f);
        Finish();
    }

}

public class DungeonAction_ResurrectEffect : GameAction
{
    DungeonContext _ctx;

    public DungeonAction_ResurrectEffect(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    void Handle_Finish(GameAction cmd)
    {
        cmd.OnFinish -= Handle_Finish;
        Finish(); 
    }

    public override void Start()
    {
        base.Start();

        ActorFX fx = new ActorFX(DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.resurrectEffectName));
        Spawn[] formation = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();
        Vector3 position = formation[0].GetCfg().location.position + (formation[2].GetCfg().location.position - formation[0].GetCfg().location.position) / 2f;
        // The effect is started and the action finishes right away, without waiting for the
        // effect.
        fx.Start(position);
        Finish(); 
    }
}
