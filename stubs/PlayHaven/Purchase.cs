// Stand-in for the PlayHaven SDK: the purchase a content unit offers (a virtual goods promotion).
namespace PlayHaven
{
	public class Purchase
	{
	}
}
