using System.Xml;
using LitJson;

/// <summary>
/// Stores the node's modification list as this ability's passive buff.
/// </summary>
public class PassiveBuff_ModificationProperties : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        passiveBuff = AbilityXmlHelper.ModList(data);
    }
}
