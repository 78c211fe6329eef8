/*
 * Builds one AOE profile entry per action point from the ability's aoe XML children, then emits
 * the entry that matches each call number. InitParams fills the list and amountCallback, and
 * EmmitAction indexes into it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class AOE_Common : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        aoeProfiles = new List<AbilityProfile<ActorAOEProfile>>();
        amountCallback = 0;
        foreach (XmlNode child in data.ChildNodes)
        {
            XmlElement node = child as XmlElement;
            if (null == node || "aoe" != node.Name)
            {
                continue;
            }

            var aoeProfile = AbilityXmlHelper.AbilityAOEProfile(node, this);
            amountCallback += aoeProfile.maxActionPoints;

            // Each profile is repeated maxActionPoints times. For example, aoe A with 2 points and
            // aoe B with 1 give the list [A, A, B], amountCallback 3, and callNumber 2 selects B.
            for (int k = 0; k < aoeProfile.maxActionPoints; k++)
            {
                aoeProfiles.Add(aoeProfile);
            }
        }
        // If there are no aoe children, dragProfile keeps its earlier value.
        if (0 < aoeProfiles.Count)
        {
            dragProfile = aoeProfiles[0].profile.dragProfile;
        }
    }

    public override void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
        Vector3? position = this.position;
        // When positionActual is false, a null position is passed to AbilityResolver.Emmit instead
        // of the stored one.
        if (!positionActual)
        {
            position = null;
        }

        var aoeProfile = aoeProfiles[callNumber];
        AbilityResolver.Emmit(resolver, actor, position, aoeProfile.profile, targets, this);
    }
}
