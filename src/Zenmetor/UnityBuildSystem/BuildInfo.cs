namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// What the build system stamped into the package: the build tag (which names the cached
	/// configs and content of this build) and the version shown to players. Both are read from the
	/// package's properties on the device.
	/// </summary>
	public static class BuildInfo
	{
		public static string buildTag
		{
			get { return global::AJavaTools.Properties.GetBuildTag(); }
		}

		public static string bundleVersion
		{
			get { return global::AJavaTools.GameInfo.GetVersionName(); }
		}
	}
}
