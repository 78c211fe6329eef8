/// <summary>
/// A radio button member interface.
/// </summary>
public interface IRadioButton
{
    /// <summary>
    /// Gets of sets the value for the radio button. Must return true if name has been set and matches the Name param in constructor.
    /// </summary>
    bool Value
    {
    	get; set;
    }
    
    /// <summary>
    /// Radio button member identifier (name).
    /// </summary>
    string name
    {
    	// The lowercase name matches UnityEngine.Object.name, so a component satisfies this member
    	// without extra code.
    	get; set;
    }
}
