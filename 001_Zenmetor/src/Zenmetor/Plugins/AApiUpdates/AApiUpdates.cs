namespace Zenmetor.Plugins.AApiUpdates
{
	/// <summary>
	/// The plugin for the device's app updates. The game's dialogs import its namespace but call
	/// nothing of it (updates of the game reach the player through DynamicContent and
	/// ForcedUpdate), so it holds no members.
	/// </summary>
	public static class AApiUpdates
	{
	}
}
