namespace Zenmetor.Localization.Config
{
    /// <summary>
    /// Types of resource sources.
    /// </summary>
    public enum ResourceSource
    {
        /// <summary>
        /// No source specified.
        /// </summary>
        None,

        /// <summary>
        /// Resources folder.
        /// </summary>
        Resources,

        /// <summary>
        /// Asset bundle.
        /// </summary>
        AssetBundle,

        /// <summary>
        /// Streaming assets folder.
        /// </summary>
        StreamingAssets,

        /// <summary>
        /// Asset bundles.
        /// </summary>
        AssetBundles
    }
}
