/// <summary>
/// Holds loading splash reference data with only a texture name.
/// </summary>
public class LoadingSplashRef : ReferenceItem {
	
	public string textureName;

	public LoadingSplashRef(string id) : base(id) {}
}
