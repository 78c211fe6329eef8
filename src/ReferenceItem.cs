using System.Xml.Serialization;

public abstract class ReferenceItem
{
	// reference item id. 
	// used to spot data in reference maps
	public string id;
	
	// deserialization class to pass to manual factory generator
	public string refClass;
	
	/// <summary>
	/// Each subclass passes its id through this constructor.
	/// </summary>
	public ReferenceItem (string id)
	{
		this.id = id;		
	}
	   
	/// TO IMPLEMENT IN INHERITED CLASSES
	// to deserialize values and strings 
	// and to determine other types that are located in xml and needs to be serialize separately
	public virtual void OnDeserialized() {}
}
