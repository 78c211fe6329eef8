//Hero’s battle results
public class HeroBattleResult
{
    //Was killed or not
    public bool dead;
    //Values before the battle
    public float oldLevel = 0;
    public float oldDeltaXP = 0;
	public bool oldMaximumLevel = false;
    public float oldNextLevelDeltaXP = 0;
    public Hero.TrainingState oldTrainingState;
    //Received xp and values after the battle
    public float receivedXP = 0;
    public float newDeltaXP = 0;
    public Hero.TrainingState newTrainingState;
}
