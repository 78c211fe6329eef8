/// <summary>
/// Any class that needs to implement targets for cues can implement this interface. This interface is for SIMPLE
/// permanent actions that are invariant to who the virtual object is. If virtual object information needs to be accesed through
/// virtual parameters, use ActionTarget custom class.
/// </summary>
public interface PermanentActionDelegate : IInfluence
{
	/// <summary>
	/// Despite the Delegate name this is an interface, and implementers must also satisfy
	/// IInfluence.
	/// </summary>
	void Do(ActorsResolver resolver);
}
