using Zenmetor.AssetBundles;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.UnityBuildSystem;

/// <summary>
/// The build's description for the about screen: version and build tag, and in the detailed form
/// also the tag of the downloaded content, one item a line.
/// </summary>
public static class BuildInfoText
{
	public static string Get(bool detailed)
	{
		string text = "Version: " + BuildInfo.bundleVersion + "\n" + "Build tag: " + BuildInfo.buildTag;
		if (detailed)
		{
			IndexInfo index = DynamicContent.AssetBundlesIndexInfo;
			string contentTag = (index != null && !string.IsNullOrEmpty(index.BuildTag)) ? index.BuildTag : "none";
			text += "\n" + "Content tag: " + contentTag;
			text += "\n" + "Engine: " + Application.unityVersion;
		}
		return text;
	}
}
