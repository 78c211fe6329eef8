// Stand-in for the HOTween tweening library (Holoville.HOTween). The game imports the namespace but
// calls none of its members, so the stand-in holds only the library's main class.
namespace Holoville.HOTween
{
	public static class HOTween
	{
	}
}
