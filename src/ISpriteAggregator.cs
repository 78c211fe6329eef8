using UnityEngine;

/// <summary>
/// Defines sprite container capable of building a sprite material given material list and a delegate to resolve GUID's into paths.
/// </summary>
public interface ISpriteAggregator
{
    /// <summary>
    /// Aggregates the sprite - builds a master texture for all the sprites, a material and fills in the sprite frames.
    /// All other methods MUST throw InvalidOperationException if not successfully aggregated.
    /// </summary>
    /// <param name="guid2Path">
    /// Resolves GUIDs to paths to be passed to the LoadAssetDelegate. May be passed idempotent function in which case guid is
    /// already resolved.
    /// </param>
    /// <param name="load">
    /// Asset loading delegate to be loaded a:
    /// 1) Material
    /// 2) If material is build out of collection of textures - an array of textures.
    /// </param>
    /// <param name="path2Guid">
    /// Reverse translation delegate. Called only for the actual source texture after the load is aggregated.
    /// </param>
    void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
    
    /// <summary>
    /// Returns the array of all the source textures, that's been used to pack the assets.
    /// </summary>
    Texture2D[] SourceTextures
    {
    	// Like every member except Aggregate, this throws InvalidOperationException until
    	// Aggregate has succeeded.
    	get;
    }
    
    /// <summary>
    /// Returns an array of all the sprite frames available.
    /// </summary>
    CSpriteFrame[] SpriteFrames
    {
    	get;
    }
    
    /// <summary>
    /// Returns the packing material.
    /// </summary>
    /// <returns>
    /// The packed material.
    /// </returns>
    Material GetPackedMaterial(out string errString);
    
    /// <summary>
    /// Returns the frame to use to show whenever a requested frame is not available.
    /// </summary>
    CSpriteFrame DefaultFrame
    {
    	get;
    }
    
    /// <summary>
    /// Sets the UV's for this instance only, doesn't artifact the atlas.
    /// </summary>
    /// <param name="uvs">
    /// UV's to set for this instance
    /// </param>
    void SetUVs(Rect uvs);
    
    /// <summary>
    /// Returns itself as game object instance.
    /// </summary>
    GameObject gameObject
    {
    	// The lowercase name matches Component.gameObject, so a MonoBehaviour satisfies this
    	// member without extra code.
    	get;
    }
    
    /// <summary>
    /// Returns true if atlas source textures should attempt clustering and trimming.
    /// </summary>
    bool DoNotTrimImages
    {
    	// Inverted flag: true turns trimming and clustering off.
    	get;
    }
}
