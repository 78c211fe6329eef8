// Stand-in for the PlayHaven SDK: the error a content request reports.
namespace PlayHaven
{
	public class Error
	{
	}
}
