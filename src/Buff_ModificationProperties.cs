using System.Xml;
using LitJson;

/// <summary>
/// Attaches timed property modifications, parsed from the node's mod data, as satellites on this
/// ability.
/// </summary>
public class Buff_ModificationProperties : ActorAbilityProfile
{
	protected override void InitParams(XmlNode data)
	{
        var mods = AbilityXmlHelper.GetDictionaryWithTimeEffect(
            reference.effects,
            AbilityXmlHelper.Mod(data) as XmlElement);
        AddModificationSatelites(this, mods, ref actorSatelites);
	}
}
