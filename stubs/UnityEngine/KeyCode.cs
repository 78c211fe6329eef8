// Stand-in for the Unity engine: KeyCode, the keys and buttons Input knows.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}
}
