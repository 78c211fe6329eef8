/*
 * Holds one achievement's saved state as XML attributes: progress plus the sent, complete and
 * shown flags. GetReference resolves the reference record from refId, passing the two private
 * fields as a by-ref cache.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AchievementGCData 
{
	[XmlAttribute("refId")]
	public string refId;
	
	[XmlAttribute("progress")]
	public int 		progress;
	
	[XmlAttribute("sent")]
	public bool 	sent;
	
	[XmlAttribute("complete")]
	public bool 	complete;
	
	[XmlAttribute("shown")]
	public bool 	shown;
	
	private AchievementGCRef    _reference;
	private bool                _referenceValid = true;
	
	public AchievementGCData()
	{
		
	}
	
	public AchievementGCRef GetReference()
	{
        return Reference.GetReferenceById<AchievementGCRef> (refId, ref _reference, ref _referenceValid);
	}
	
	public bool IsCompleted()
	{
		return complete;
	}

	public bool IsShown()
	{
		return shown;
	}
	
	public bool IsSent()
	{
		return sent;
	}		
	
	/// <summary>
	/// The shown flag only changes once the achievement is complete, so earlier calls have no
	/// effect.
	/// </summary>
	public void Show()
	{
		if(IsCompleted())
		{
			shown = true;
		}
	}
	
}
