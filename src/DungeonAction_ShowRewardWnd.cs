/*
 * Starts and finishes at once, so it adds only an instant step to a sequence.
 */
using UnityEngine;

public class DungeonAction_ShowRewardWnd: GameAction
{
    public DungeonAction_ShowRewardWnd(DungeonContext ctx)
    {
    }

    public override void Start()
    {
        base.Start();
        Finish();
    }

}
