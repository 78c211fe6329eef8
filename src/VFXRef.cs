/// <summary>
/// Data only, holding prefab names for two quality levels.
/// </summary>
public class VFXRef : ReferenceItem
{

	/// <summary>
	/// High-Quality VFX prefab name
	/// </summary>
	public string prefabNameHF;

	/// <summary>
	/// Low-Quality VFX prefab name
	/// </summary>
	public string prefabNameLF;

	/// <summary>
	/// Gameobject to attach the VFX to
	/// actually find starts from the highest transform node
	/// </summary>
	public string attachToNode;

	public VFXRef(string id) : base(id) {}
}
