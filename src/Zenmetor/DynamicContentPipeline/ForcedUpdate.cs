namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Where players get a newer build of the game: the update URL of the content index last
	/// read, or empty when no index named one.
	/// </summary>
	public static class ForcedUpdate
	{
		internal static string updateURL = string.Empty;

		public static string GetUpdateURL()
		{
			return updateURL;
		}
	}
}
