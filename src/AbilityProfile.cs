/*
 * Wraps a profile of type T with an action-point budget that counts down on each use and refills
 * on stacking. Two wrappers are the same influence when they share parent and profile by
 * reference. Copies made by MakeTheSame start with a full budget.
 */
using UnityEngine;

public class AbilityProfile<T> : IInfluence, IInfluenceDiscret where T : class
{
    public int maxActionPoints { get; private set; }
	public ActorAbilityProfile parent { get; set;}
	public T profile;
    private int _actionPoints;

    public AbilityProfile(T profile,int maxActionPoints)
    {
        this.maxActionPoints = maxActionPoints;
        this._actionPoints = maxActionPoints;
        this.profile = profile;
    }
    
    /// <summary>
    /// Reports true once points reach zero or below; with a maximum of 3, successive calls return
    /// false, false, true.
    /// </summary>
    public bool Spend()
    {
        _actionPoints--;
        return _actionPoints <= 0;
    }
    
    public void Stack()
    {
        _actionPoints = maxActionPoints;
    }
	
	public bool IsTheSame(IInfluence ifluence)
	{
		var other = ifluence as AbilityProfile<T>;
		return other != null && this.parent == other.parent && this.profile == other.profile;
	}
	
	public IInfluence MakeTheSame()
	{
		AbilityProfile<T> newOne = new AbilityProfile<T>(this.profile, this.maxActionPoints);
		newOne.parent =this.parent;
		return newOne;
	}

	public bool IsStackable
	{
		get 
		{
			return true;
		}
	}
}
