/*
 * Builds the defeat sequence. Input is blocked, revive buttons are hidden and two frames pass; if
 * any hero is still listed, the sequence terminates there. Otherwise monsters turn away and lose
 * their targets under resolver control, and the music fades. After three seconds hero corpses are
 * removed, the boss is sent back to its spawn point, and the fail window is shown while game time
 * is frozen.
 */
using UnityEngine;

public class DungeonAction_HandleCombatFail : ActionSequence
{
    private DungeonContext _ctx;
    
    public DungeonAction_HandleCombatFail(DungeonContext ctx)
    {
        _ctx = ctx;
        
        CombatInputResolver input = ctx.processes.Get<CombatInputResolver>();
        
        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));

        Add(new ActionCall(() => 
        {
            input.reviveButtons.SetVisibleAll(false);
        }));
        
        Add(new ActionWait1Frame());
        Add(new ActionWait1Frame());
        Add(new ActionCall(() =>
        {
            // A non-empty hero list means the defeat is not final, so the whole sequence is
            // terminated here before the fail window.
            if(0 < _ctx.processes.Get<ActorsResolver>().allHeroes.Count)
            {
                Terminate();
            }
        }));
        
        Add(new ActionWait1Frame());
        Add(new DungeonAction_DoWithAllActors(ctx, Team.MONSTERS, (a) =>
        {
            _ctx.processes.Get<ActorsResolver>().abilityResolver.TurnToBack(a);
            // Resolver control together with a null target keeps the monsters from acting on their
            // own after the defeat.
            a.GetState().underResolverControl = true;
            a.GetState().target = null;
        }));
        
        Add(new ActionCall(()=>{_ctx.app.soundManager.StopMusicSoft(2.5f);}));
        Add(new ActionDelaySec(3f));
        Add(new ActionCall(()=>
        {
            _ctx.processes.Get<ActorsResolver>().RemoveHeroCadavres();  
            _ctx.processes.Get<ActorsSpawner>().TeleportBossToSpawnPoint(); //MT-17013, Unit can be at a new location, so return boss to spawn point
        }));

        
        // Time stays frozen until DungeonAction_ShowFailWnd finishes, which happens only when the
        // dialog returns a result; then the scale goes back to 1.
        Add(new ActionCall(()=>{Time.timeScale = 0f;}));
        Add(new DungeonAction_ShowFailWnd(_ctx));
        Add(new ActionCall(()=>{Time.timeScale = 1f;}));
    }

    public override void Start()
    {
        base.Start();
    }
}
