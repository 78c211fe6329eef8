/*
 * Reads the attack profiles for this buff from the attack child elements of its XML node, in
 * document order.
 */
using System.Collections.Generic;
using System.Xml;
using LitJson;
using UnityEngine;

public class Buff_ModificationAttack : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        // Capacity counts every child node, but only elements named attack are added.
        attackProfiles = new List<AbilityProfile<AbilityAttackProfile>>(data.ChildNodes.Count);
        foreach(XmlNode child in data.ChildNodes)
        {
            XmlElement node = child as XmlElement;
            if(null == node || "attack" != node.Name)
            {
                continue;
            }
            attackProfiles.Add(AbilityXmlHelper.AbilityProfileAttack(node, this));
        }
    }
}
