/// <summary>
/// Holds an approach profile and a hit profile. Override merges another profile into each
/// sub-profile, but only where both this profile and the other one have that sub-profile set.
/// </summary>
public class AbilityAttackProfile
{
    public ActorApproachProfile approachProfile;
    public ActorHitProfile hitProfile;
	
    public AbilityAttackProfile()
    {
    }
    
    public void Override(AbilityAttackProfile other)
    {
        if (hitProfile != null && other.hitProfile != null)
        {
            hitProfile.Override(other.hitProfile);
        }
        
        if (approachProfile != null && other.approachProfile != null)
        {
            approachProfile.Override(other.approachProfile);
        }
    }
}
