// Stand-in for the PlayHaven SDK: the reward a content unit grants.
namespace PlayHaven
{
	public class Reward
	{
	}
}
