/// <summary>
/// Finishes as soon as it starts, using neither the context nor the reward stage it receives.
/// </summary>
public class DungeonAction_ProcessRewardStage : GameAction
{
    public DungeonAction_ProcessRewardStage(DungeonContext ctx, RewardStage rewardStage)
    {
        
    }

    public override void Start()
    {
        base.Start();

        Finish();
    }

}
