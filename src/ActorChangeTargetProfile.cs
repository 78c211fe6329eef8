/// <summary>
/// This is a kind of profile is using to configure change target active ability.
/// </summary>
public class ActorChangeTargetProfile
{
	public	bool			lock_ = false;
	public bool				resetAggroListThen = false;
	public bool				resetAggroList = false;
	public Type				type = Type.UNDEF;

	public enum Type
	{
		RANDOM = 0,
		FURTHEST = 1,
		/// <summary>
		/// UNDEF marks that no target type was chosen.
		/// </summary>
		UNDEF = 2,
	}
}
