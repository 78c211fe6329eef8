using UnityEngine;

/// <summary>
/// Allow for packed mesh sprites or other externally filled object states
/// </summary>
public interface ISpritePackable
{
	/// <summary>
	/// Gets the gameobject.
	/// </summary>
	/// <value>
	/// The gameobject.
	/// </value>
	GameObject gameObject { get; }
	
	/// <summary>
	/// Gets or sets the possible sprite states
	/// </summary>
	TextureAnim[] States { get ; set ; }

	/// <summary>
	/// Gets the anchor method.
	/// </summary>
	/// <value>
	/// The anchor method.
	/// </value>
	SpriteRoot.ANCHOR_METHOD Anchor { get ; }

	/// <summary>
	/// Gets or sets the color.
	/// </summary>
	/// <value>
	/// The color.
	/// </value>
	Color Color { get ; set ; }
	
	/// <summary>
	/// Gets a value indicating whether SupportsArbitraryAnimations this instance
	/// 
	/// Returns false if only the numbers of a sprite animation matching the length
	/// of States are allowed
	/// </summary>
	/// <value>
	/// <c>true</c> if SupportsArbitraryAnimations; otherwise, <c>false</c>.
	/// </value>
	bool SupportsArbitraryAnimations { get; }
}
