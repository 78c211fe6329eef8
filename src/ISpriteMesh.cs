using UnityEngine;

/// <summary>
/// Defines the interface for mesh data
/// </summary>
public interface ISpriteMesh
{
	/// <summary>
	/// Gets or sets the sprite.
	/// </summary>
	/// <value>
	/// The sprite or if assigned to UIObject a SpriteUIObject
	/// </value>
	SpriteRoot sprite { get ; set; }
	/// <summary>
	/// Gets the texture.
	/// </summary>
	/// <value>
	/// The texture backing the sprites material
	/// </value>
	Texture texture { get; }
	/// <summary>
	/// Gets the material.
	/// </summary>
	/// <value>
	/// The material that is probably derived from one defined by sprite
	/// </value>
	Material material { get; }
	/// <summary>
	/// Gets the vertices.
	/// </summary>
	/// <value>
	/// The vertices of the mesh
	/// </value>
	Vector3[] vertices { get; }
	/// <summary>
	/// Gets the UV coordinates.
	/// </summary>
	/// <value>
	/// The UV coordinates
	/// </value>
	Vector2[] uvs { get; }
	/// <summary>
	/// Gets the UV2 coordinates.
	/// </summary>
	/// <value>
	/// The UV2 coordinates
	/// </value>
	Vector2[] uvs2 { get; }
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ISpriteMesh"/> use UV2.
	/// </summary>
	/// <value>
	/// <c>true</c> if use UV2; otherwise, <c>false</c>.
	/// </value>
	bool UseUV2 { get ; set ; }
	
	/// <summary>
	/// Init mesh data. Should be called only once during construction.
	/// </summary>
	void Init() ;
	/// <summary>
	/// Modifies the vertex data w/o altering topology - reflects deformation blend shapes
	/// 
	/// May call mItem.mesh.RecalculateBounds()
	/// </summary>
	void UpdateVerts() ;
	/// <summary>
	/// Updates UV data
	/// 
	/// Typically called when underlying animation changes.
	/// </summary>
	void UpdateUVs();
	/// <summary>
	/// Updates color data
	/// 
	/// Typically called when color changes
	/// </summary>
	/// <param name="color">The new color</param>
	void UpdateColors(Color color);
	/// <summary>
	/// Hide the specified character.
	/// </summary>
	/// <param name="tf">true to hide</param>
	void Hide(bool tf);
	/// <summary>
	/// Determines whether this instance is hidden.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is hidden; otherwise, <c>false</c>.
	/// </returns>
	bool IsHidden();
}
