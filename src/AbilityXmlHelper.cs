/*
 * Turns an ability's XML description into the profile objects used at run time.
 * AbilityProfileAttack and AbilityAOEProfile are the entry points: they build an attack or area
 * profile and wrap it with a repeat amount of at least 1. Below them, most helpers look for one
 * child element of the node they are given and return null when it is absent, so an optional XML
 * section becomes a null field in the profile. Effect references are 1-based "i" indexes into the
 * caller's effects list, whose names are loaded as prefabs.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public static class AbilityXmlHelper
{
    /// <summary>
    /// Separator for the comma-separated "animations" attribute read by ApproachProfile; the array
    /// is public and mutable, so changing it changes how later approaches are split.
    /// </summary>
    public static char[] delimiterChars = { ',' };

    public static XmlNode Attack(XmlNode data)
    {
        return XmlHelper.ChildNode(data, "attack");
    }

    public static XmlNode Hit(XmlNode data)
    {
        return XmlHelper.ChildNode(data, "hit");
    }

    public static XmlNode AOE(XmlNode data)
    {
        return XmlHelper.ChildNode(data, "aoe");
    }

    public static XmlNode ModToTarget(XmlNode data)
    {
        return XmlHelper.ChildNode(data, "mod_to_target");
    }

    public static XmlNode Mod(XmlNode data)
    {
        return XmlHelper.ChildNode(data, "mod");
    }

    /// <summary>
    /// Reads the animation name and time straight from attributes of the given node, not from a
    /// child element, so the node holding stun or hit settings also carries its animation.
    /// </summary>
    public static ActorAnimationProfile AnimationProfile(XmlNode data)
    {
        var animationName = XmlHelper.StringOrEmptyAttribute(data, "animation");
        var time = XmlHelper.FloatOrNanAttribute(data, "time");
        return  new ActorAnimationProfile(animationName, time);
    }

    public static int AlwaysCrit(XmlNode data)
    {
        return XmlHelper.IntOrNegativeAttribute(data, "always_crit");
    }

    public static int MakeDamage(XmlNode data)
    {
        return XmlHelper.IntOrNegativeAttribute(data, "make_damage");
    }

    /// <summary>
    /// Stun wins over fear: the fear child is only looked at when no stun child exists, so a node
    /// with both yields a STUN profile. Both share the layout read by StunProfileWithoutType and
    /// differ only in the type set afterwards; null when neither is present.
    /// </summary>
    public static ActorStunProfile StunProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("stun");
        ActorStunProfile sprofile = null;
        if(null != xmlNode) 
        {
            sprofile = StunProfileWithoutType(xmlNode);
            sprofile.type = ActorStunProfile.Type.STUN;
        }
        else
        {
            xmlNode = data.SelectSingleNode("fear");
            if(null != xmlNode)
            {
                sprofile = StunProfileWithoutType(xmlNode);
                sprofile.type = ActorStunProfile.Type.FEAR;
            }
        }

        return sprofile;
    }

    public static ActorKnockBackProfile KnockBackProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("knockback");
        ActorKnockBackProfile kbProfile = null;
        if(null != xmlNode) 
        {
            kbProfile = new ActorKnockBackProfile();
            kbProfile.distance = Distance(xmlNode);
            kbProfile.speed = XmlHelper.FloatOrNanAttribute(xmlNode, "speed");
            float rate = XmlHelper.FloatOrNanAttribute(xmlNode, "rate");
            // A NaN rate is replaced with 1.0; speed is kept as read, NaN included.
            kbProfile.rate = (float.IsNaN(rate)? 1.0f: rate);
        }
        return kbProfile;
    }

    public static ActorTurnToEvilProfile TurnToEvilProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("turn_to_evil");
        ActorTurnToEvilProfile evilProfile = null;
        if(null != xmlNode) 
        {
            evilProfile = new ActorTurnToEvilProfile();
            evilProfile.duration = Duration(xmlNode);
            float rate = XmlHelper.FloatOrNanAttribute(xmlNode, "rate");
            // Same NaN-to-1.0 default for rate as in KnockBackProfile; duration comes from the "d"
            // attribute via Duration.
            evilProfile.rate = (float.IsNaN(rate)? 1.0f: rate);
        }
        return evilProfile;
    }

    public static String Sound(XmlNode data, String attributeSuffix)
    {
        // The child's name is "sound" followed by the suffix, e.g. "soundHit" or "soundAttack" as
        // HitProfile passes them; its "v" attribute is the sound id, and an absent element gives
        // an empty string, not null.
        XmlNode xmlNode = data.SelectSingleNode("sound" + attributeSuffix);
        if(null != xmlNode) 
        {
            return XmlHelper.StringAttribute(xmlNode, "v");
        }

        return string.Empty;
    }

    public static ActorProjectileProfile Projectile(XmlNode data, List<string> effects)
    {
        XmlNode xmlNode = data.SelectSingleNode("projectile");
        ActorProjectileProfile projProfile = null;
        if (null != xmlNode)
        {
            int i = XmlHelper.IntOrNegativeAttribute(xmlNode, "i");
            float velocity = XmlHelper.FloatOrNanAttribute(xmlNode, "velocity");
            int selfGuided = XmlHelper.IntOrNegativeAttribute(xmlNode, "self_guided");
            // The "i" attribute is a 1-based index into effects: i = 1 loads effects[0], and a
            // value of 0 or below leaves prefab null.
            projProfile = new ActorProjectileProfile
            {
                velocity = velocity,
                prefab = (0 < i)? DungeonUtils.LoadFXPrefab(effects[i - 1]): null,
                selfGuided = selfGuided,
            };

            // The out argument writes the effect's delay straight into the new profile; it stays
            // NaN when the projectile has no effect child.
            projProfile.effectPrefab = AbilityXmlHelper.EffectPrefab(xmlNode, effects, out projProfile.delay);
        }
        return  projProfile;
    }

    /// <summary>
    /// Leaves type at its default; StunProfile sets STUN or FEAR afterwards, so a direct caller
    /// must set type itself.
    /// </summary>
    public static ActorStunProfile StunProfileWithoutType(XmlNode data)
    {
        ActorStunProfile sprofile = new ActorStunProfile();
        sprofile.animProfile = AnimationProfile(data);
        sprofile.rate = XmlHelper.FloatAttribute(data, "rate");
        // An empty animation name falls back to "idle1", so a stunned or feared actor has an
        // animation name to play.
        if(0 == sprofile.animProfile.animationName.Length)
        {
            sprofile.animProfile.animationName = "idle1";
        }
        return sprofile;
    }

    public static ActorShakeProfile ShakeProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("shake");
        ActorShakeProfile retval = null;
        if (null != xmlNode)
        {
            // Magnitude and duration come from the short attribute names "mgnt" and "d".
            retval = new ActorShakeProfile(){ magnitude = XmlHelper.FloatAttribute(xmlNode, "mgnt"), 
                duration = XmlHelper.FloatAttribute(xmlNode, "d")};
        }
        return retval;
    }

    public static ActorFormProfile Form(XmlNode data)
    {
        ActorFormProfile retval = null;
        // Takes the first child present in the order sector, rectangle, circle, ring, cross, so
        // only one shape is read even if several are given.
        XmlNode node = data.SelectSingleNode("sector");
        if(null == node)
        {
            node = data.SelectSingleNode("rectangle");
            if(null == node)
            {
                node = data.SelectSingleNode("circle");
                if(null == node)
                {
                    node = data.SelectSingleNode("ring");
                    if(null == node)
                    {
                        node = data.SelectSingleNode("cross");
                    }
                }
            }
        }
        if(null != node)
        {
            // The enum value is parsed from the element name itself, so each tag name must match
            // an ActorFormProfile.Type member.
            retval = new ActorFormProfile(){ type = LangUtils.StringToEnum<ActorFormProfile.Type>(node.Name) };
            retval.distance = Distance(node);
            // Every shape gets distance; only the extra field its shape needs is read: angle for
            // sectors, width for rectangles and crosses, dead_zone for rings, nothing more for
            // circles.
            switch(retval.type)
            {
                case ActorFormProfile.Type.SECTOR:
                    retval.angle = Angle(node);
                break;

                case ActorFormProfile.Type.RECTANGLE:
                    retval.width = Width(node);
                break;

                case ActorFormProfile.Type.CROSS:
                    retval.width = Width(node);
                break;

                case ActorFormProfile.Type.RING:
                    retval.deadZone = XmlHelper.FloatAttribute(node, "dead_zone");
                break;
            }
        }

        return retval;
    }

    public static ActorApproachProfile.Type GetApproachType(XmlNode data)
    {
        // An empty type yields UNDEF rather than passing an empty string to the enum parser;
        // GetDamageType follows the same rule.
        var type = XmlHelper.StringOrEmptyAttribute(data, "type");
        return 0 < type.Length? LangUtils.StringToEnum<ActorApproachProfile.Type>(type): ActorApproachProfile.Type.UNDEF;
    }

    public static DamageType GetDamageType(XmlNode data)
    {
        var type = XmlHelper.StringOrEmptyAttribute(data, "damage_type");
        return 0 < type.Length ? LangUtils.StringToEnum<DamageType>(type) : DamageType.UNDEF;
    }

    public static ActorHitProfile HitProfile(XmlNode data, List<string> effects, object parent_)
    {
        // Every optional sub-profile (stun, shake, knockback, projectile, dot, aoe and so on) is
        // gathered from this same hit child; without it the method returns null and AttackProfile
        // skips the target satellites.
        XmlNode xmlNode = data.SelectSingleNode("hit");
        if(null != xmlNode)
        {
            ActorHitProfile hitProfile = new ActorHitProfile();
            // alwaysHit and blockAbilityCast are fixed at 1; alwaysCrit becomes 1 only when
            // always_crit reads as 1 or more.
            hitProfile.alwaysHit = 1;
            hitProfile.alwaysCrit = (1 > AlwaysCrit(xmlNode)) ? 0 : 1;
            hitProfile.blockAbilityCast = 1;
            hitProfile.forAttack = ModList(xmlNode);
            hitProfile.mainHand = new ActorHitOneHandProfile();
            // makeDamage is 0 only for an explicit value of 0; any other reading turns damage on.
            hitProfile.mainHand.makeDamage = (0 == MakeDamage(xmlNode)) ? 0 : 1;
            hitProfile.mainHand.stunProfile = StunProfile(xmlNode);
            hitProfile.mainHand.shake = ShakeProfile(xmlNode);
            hitProfile.mainHand.knockBack = KnockBackProfile(xmlNode);
            hitProfile.mainHand.turnToEvil = TurnToEvilProfile(xmlNode);
            hitProfile.mainHand.form = Form(xmlNode);
            hitProfile.mainHand.hitSoundId = Sound(xmlNode, "Hit");
            hitProfile.mainHand.attackSoundId = Sound(xmlNode, "Attack");
            hitProfile.mainHand.projectile = Projectile(xmlNode, effects);
            hitProfile.mainHand.dot = DotProfile(xmlNode, effects);
            hitProfile.mainHand.mainDamageType = GetDamageType(xmlNode);
            hitProfile.mainHand.aoe = AOEProfileByNode(xmlNode, effects, parent_);
            // A crit hit stores its animation in critAnimProfile and leaves animProfile unset, and
            // the reverse otherwise. defaultAnimationTime is 1 only for a positive time: NaN
            // compares false, so time 0.8 gives 1 while NaN or 0 gives -1.
            if(1 == hitProfile.alwaysCrit)
            {
                hitProfile.mainHand.critAnimProfile = AbilityXmlHelper.AnimationProfile(xmlNode);
                hitProfile.mainHand.defaultAnimationTime = 0f < hitProfile.mainHand.critAnimProfile.time ? 1 : -1;
            }
            else
            {
                hitProfile.mainHand.animProfile = AbilityXmlHelper.AnimationProfile(xmlNode);
                hitProfile.mainHand.defaultAnimationTime = 0f < hitProfile.mainHand.animProfile.time ? 1 : -1;
            }
            return hitProfile;
        }else
        {
            return null;
        }
    }

    public static ActorChangeTargetProfile ChangeTargetProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("change_target");
        if(null != xmlNode)
        {
            ActorChangeTargetProfile chngTargetProfile = new ActorChangeTargetProfile();
            var chngType = XmlHelper.StringOrEmptyAttribute(xmlNode, "type");
            // Each flag is true only when its attribute equals exactly 1; an empty type leaves the
            // profile's default type untouched.
            chngTargetProfile.lock_ = (1 == XmlHelper.IntOrNegativeAttribute(xmlNode, "lock"));
            chngTargetProfile.resetAggroList = (1 == XmlHelper.IntOrNegativeAttribute(xmlNode, "reset_al_before"));
            chngTargetProfile.resetAggroListThen = (1 == XmlHelper.IntOrNegativeAttribute(xmlNode, "reset_al_after"));
            if(0 < chngType.Length)
            {
                chngTargetProfile.type = LangUtils.StringToEnum<ActorChangeTargetProfile.Type>(chngType);
            }
            return chngTargetProfile;
        }else
        {
            return null;
        }
    }

    public static ActorApproachProfile ApproachProfile(XmlNode data)
    {
        XmlNode xmlNode = data.SelectSingleNode("approach");
        if(null != xmlNode)
        {
            ActorApproachProfile approachProfile = new ActorApproachProfile();
            approachProfile.changeTargetProfile = ChangeTargetProfile(xmlNode);
            approachProfile.forApproach = ModList(xmlNode);
            approachProfile.type = GetApproachType(xmlNode);
            approachProfile.attackDistance = XmlHelper.FloatOrNanAttribute(xmlNode, "distance");
            approachProfile.blockAbilityCast = 1;
            approachProfile.jumpSize = XmlHelper.IntOrNegativeAttribute(xmlNode, "jump_size");
            var anims = XmlHelper.StringOrEmptyAttribute(xmlNode, "animations");
            // animations stays unset when the attribute is empty; otherwise "a,b" becomes two
            // entries.
            if(0 < anims.Length)
            {
                approachProfile.animations = anims.Split(delimiterChars);
            }
            return approachProfile;
        }else
        {
            return null;
        }
    }

    public static ActorDamageProfile DamageProfile(XmlNode data)
    {
        XmlNode dmgDeltaHp = data.SelectSingleNode("delta_hp");
        if(null != dmgDeltaHp)
        {
            // Damage comes from the delta_hp child's "v" and its damage type from "type"; null
            // without that child.
            return new ActorDamageProfile(){ damage = AbilityXmlHelper.Value(dmgDeltaHp), 
                damageType = XmlHelper.EnumAttribute<DamageType>(dmgDeltaHp, "type") };
        }else
        {
            return null;
        }
    }

    public static AbilityDragProfile DragProfile(XmlNode data, List<String> effects)
    {
        XmlNode xmlNode = data.SelectSingleNode("drag");
        if (null != xmlNode)
        {
            // i is 1-based as elsewhere, so an index outside 1..effects.Count makes the list
            // lookup throw. Only the model index comes from the drag child; distance is read from
            // the enclosing node.
            int i = XmlHelper.IntAttribute(xmlNode, "i");
            string modelName = effects[i - 1];
            AbilityDragProfile dragProfile = new AbilityDragProfile(DungeonUtils.LoadFXPrefab(modelName),
                XmlHelper.FloatAttribute(data, "distance"));

            return dragProfile;
        }
        return null;
    }

    public static UnityEngine.GameObject EffectPrefab(XmlNode data, List<string> effects)
    {
        XmlNode xmlNode = data.SelectSingleNode("effect");
        if(null != xmlNode)
        {
            int i = XmlHelper.IntAttribute(xmlNode, "i");
            string modelName = effects[i - 1];
            return DungeonUtils.LoadFXPrefab(modelName);
        }
        return null;
    }

    public static UnityEngine.GameObject EffectPrefab(XmlNode data, List<string> effects, out float delay)
    {
        XmlNode xmlNode = data.SelectSingleNode("effect");
        // delay is set before the lookup because an out parameter must be assigned on every path;
        // it gets a real value only when an effect child exists.
        delay = float.NaN;
        if(null != xmlNode)
        {
            int i = XmlHelper.IntAttribute(xmlNode, "i");
            delay = XmlHelper.FloatOrNanAttribute(xmlNode, "delay");
            string modelName = effects[i - 1];
            return DungeonUtils.LoadFXPrefab(modelName);
        }
        return null;
    }

    public static ActorAOEProfile AOEProfileByNode(XmlNode data, List<string> effects, object parent_)
    {
        // Unwraps the aoe child for HitProfile; AbilityAOEProfile instead passes a node that
        // already is the area element straight to AOEProfile.
        XmlNode xmlNode = data.SelectSingleNode("aoe");
        if(null != xmlNode)
        {
            return AOEProfile(xmlNode, effects, parent_);
        }else
        {
            return null;
        }
    }

    public static ActorAOEProfile AOEProfile(XmlNode data, List<string> effects, object parent_)
    {
        // Everything is read from the given node itself, which must be the area element; unlike
        // most helpers this never returns null.
        ActorAOEProfile aoeProfile = new ActorAOEProfile();
        aoeProfile.stunProfile = StunProfile(data);
        aoeProfile.knockBack = KnockBackProfile(data);
        aoeProfile.turnToEvil = TurnToEvilProfile(data);
        aoeProfile.shakeProfile = ShakeProfile(data);
        aoeProfile.forAttack = ModList(data);
        aoeProfile.delay = Delay(data);
        aoeProfile.damageProfile = DamageProfile(data);
        aoeProfile.dragProfile = DragProfile(data, effects);
        aoeProfile.effectPrefab = EffectPrefab(data, effects);
        aoeProfile.useSelfPosition = XmlHelper.IntOrNegativeAttribute(data, "use_self_position");
        aoeProfile.useTaunt = XmlHelper.IntOrNegativeAttribute(data, "use_taunt");
        aoeProfile.stopIfOwnerDead = XmlHelper.IntOrNegativeAttribute(data, "stop_if_owner_dead");
        aoeProfile.selfEffect = AbilityXmlHelper.GetActorTimeEffectWithoutDuration(effects, data, "self_effect");
        aoeProfile.duration = XmlHelper.FloatOrNanAttribute(data, "d");
        aoeProfile.period = XmlHelper.FloatOrNanAttribute(data, "period");
        aoeProfile.makeDamage = (0 == MakeDamage(data)) ? 0 : 1;
        aoeProfile.form = Form(data);
        // Without center_type, use_self_position == 2 selects SELF_POSITION and any other value
        // TARGET_POSITION; an explicit center_type overrides use_self_position for centre
        // selection.
        var center = XmlHelper.StringOrEmptyAttribute(data, "center_type");
        if(0 == center.Length)
        {
            aoeProfile.centerSelectionType = (aoeProfile.useSelfPosition == 2 ? ActorAOECenterSelection.SELF_POSITION : ActorAOECenterSelection.TARGET_POSITION);
        }else
        {
            aoeProfile.centerSelectionType = LangUtils.StringToEnum<ActorAOECenterSelection>(center);
        }
        // Fallback shape when no shape child exists: a circle using this node's own distance
        // attribute.
        if(null == aoeProfile.form)
        {
            aoeProfile.form = new ActorFormProfile()
            {
                type = ActorFormProfile.Type.CIRCLE,
                distance = Distance(data)
            };
        }
        // Modification satellites from mod_to_target come first, then the effect_to_target
        // satellite, both appended to the same list, passed by ref so the callee may replace it.
        AbilityXmlHelper.AddModToTargets(parent_, effects, data, ref aoeProfile.satelitesForTarget);
        AbilityXmlHelper.AddEffectToTarget(parent_, effects, data, ref aoeProfile.satelitesForTarget);

        return aoeProfile;
    }
    
    public static AbilityProfile<ActorAOEProfile> AbilityAOEProfile(XmlNode data, ActorAbilityProfile parent_)
    {
        var aoeProfile = AbilityXmlHelper.AOEProfile(data, parent_.reference.effects, parent_);
        int amount = XmlHelper.IntOrNegativeAttribute(data, "amount");
        // Amounts below 1 are raised to 1: amount 0 gives 1, amount 3 stays 3. The parent's
        // effects list resolves every effect index.
        var abilityProfile = new AbilityProfile<ActorAOEProfile>(aoeProfile, (1 <= amount) ? amount : 1) { parent = parent_ };
        return abilityProfile;
    }

    public static ActorDotProfile DotProfile(XmlNode data, List<string> effects)
    {
        XmlNode xmlNode = data.SelectSingleNode("dot");
        ActorDotProfile dotProfile = null;
        if(null != xmlNode)
        {
            dotProfile = new ActorDotProfile();
            dotProfile.forAttack = ModList(xmlNode);
            dotProfile.period = Period(xmlNode);
            dotProfile.duration = XmlHelper.FloatOrNanAttribute(xmlNode, "d");
            dotProfile.damageProfile = DamageProfile(xmlNode);
            // The dot's visual comes from an "effect" child read without its own duration;
            // with_effect is stored as read.
            dotProfile.effect = AbilityXmlHelper.GetActorTimeEffectWithoutDuration(effects, xmlNode, "effect");
            dotProfile.withEffect = XmlHelper.IntOrNegativeAttribute(xmlNode, "with_effect");
        }
        return dotProfile;
    }

    public static AbilityProfile<AbilityAttackProfile> AbilityProfileAttack(XmlNode data, ActorAbilityProfile parent_)
    {
        // parent_.reference, not parent_ itself, is passed as the parent object here, while
        // AbilityAOEProfile passes parent_.
        AbilityAttackProfile attackProfile = AbilityXmlHelper.AttackProfile(data, parent_.reference, parent_.reference.effects);
        int amount = XmlHelper.IntOrNegativeAttribute(data, "amount");
        var abilityProfile = new AbilityProfile<AbilityAttackProfile>(attackProfile, (1 <= amount) ? amount : 1) { parent = parent_ };
        return abilityProfile;
    }

    public static AbilityAttackProfile AttackProfile(XmlNode data, object parent_, List<string> effects)
    {
        AbilityAttackProfile attackProfile = new AbilityAttackProfile();
        attackProfile.hitProfile = AbilityXmlHelper.HitProfile(data, effects, parent_);
        // Target satellites live on hitProfile.mainHand, so they are attached only when HitProfile
        // produced a hit. The approach section is independent and may be null on its own.
        if(null != attackProfile.hitProfile)
        {
            var xmlNode = Hit(data);
            AddModToTargets(parent_, effects, xmlNode, ref attackProfile.hitProfile.mainHand.satelitesForTarget);
            AddEffectToTarget(parent_, effects, xmlNode, ref attackProfile.hitProfile.mainHand.satelitesForTarget);
        }
        attackProfile.approachProfile = AbilityXmlHelper.ApproachProfile(data);
        return attackProfile;
    }

    public static void AddModToTargets(object parent_, List<string> effects, XmlNode data, ref List<IInfluenceSatelite> satelites)
    {
        // Each child of mod_to_target becomes a modification paired with its time effect; nothing
        // is added when the child is absent.
        XmlNode modToTarget = data.SelectSingleNode("mod_to_target");
        if(null != modToTarget)
        {
            var dictWithTE = AbilityXmlHelper.GetDictionaryWithTimeEffect(effects, modToTarget as XmlElement);
            ActorAbilityProfile.AddModificationSatelites(parent_, dictWithTE, ref satelites);
        }
    }

    public static void AddEffectToTarget(object parent_, List<string> effects, XmlNode data, ref List<IInfluenceSatelite> satelites)
    {
        // GetActorTimeEffect with checkParentNode false returns an object even without the child,
        // so the node check decides whether an effect exists. Duration is data's own "d": positive
        // infinity marks an eternal effect added as a plain satellite, any other value a timed
        // one.
        var te = GetActorTimeEffect(effects, data, "effect_to_target", false);
        if(null != te && null != data.SelectSingleNode("effect_to_target"))
        {
            bool isEternal = float.IsPositiveInfinity(te.duration);
            var satelite = new EffectSatelite(DungeonUtils.LoadFXPrefab(te.prefabName), te.dummy, isEternal){ parent = parent_ };
            if(isEternal)
            {
                ActorAbilityProfile.AddSatelite(satelite, ref satelites);
            }else
            {
                ActorAbilityProfile.AddTimeSatelite(parent_, satelite, te.duration, ref satelites);
            }
        }
    }

    public static List<ActorModification> ModList(XmlNode data)
    {
        // Returns null when there is no mod child; otherwise the listed modifications followed by
        // their off-hand counterparts.
        var listOfModificationsForAttack = AbilityXmlHelper.GetList(data.SelectSingleNode("mod") as XmlElement);
        AbilityXmlHelper.AddOffHandModifications(listOfModificationsForAttack);
        return listOfModificationsForAttack;
    }

    public static int Value(XmlNode data)
    {
        return XmlHelper.IntAttribute(data, "v");
    }

    public static float Duration(XmlNode data)
    {
        return XmlHelper.FloatAttribute(data, "d");
    }

    public static float Period(XmlNode data)
    {
        return XmlHelper.FloatAttribute(data, "period");
    }

    public static float Distance(XmlNode data)
    {
        return XmlHelper.FloatOrInfinityAttribute(data, "distance");
    }

    public static float Delay(XmlNode data)
    {
        return XmlHelper.FloatOrNanAttribute(data, "delay");
    }

    public static float Angle(XmlNode data)
    {
        return XmlHelper.FloatAttribute(data, "angle");
    }

    public static float Width(XmlNode data)
    {
        return XmlHelper.FloatAttribute(data, "width");
    }

    public static List<ActorModification> GetList(XmlElement data)
    {
        // Null input gives null, not an empty list.
        if (data == null) {
            return null;
        }
        var result = new List<ActorModification>();
        foreach(XmlNode node in data.ChildNodes) 
        {
            // Each child element gives one modification: property from the one-argument
            // EnumAttribute overload, operator from "o", an integer value from "v".
            ActorModification m = new ActorModification(XmlHelper.EnumAttribute<ActorProperty>(node), 
              XmlHelper.EnumAttribute<ActorOperator>(node, "o"), XmlHelper.IntAttribute(node, "v"));
            result.Add(m);
        }
        return result;
    }

    public static Dictionary<ActorModification, ActorTimeEffect> GetDictionaryWithTimeEffect(List<string> effects, XmlElement data)
    {
        if (data == null) {
            return null;
        }
        var result = new Dictionary<ActorModification, ActorTimeEffect>();
        foreach(XmlNode node in data.ChildNodes) 
        {
            // Same per-child layout as GetList, but v is read as a float here.
            ActorModification m = new ActorModification(XmlHelper.EnumAttribute<ActorProperty>(node), 
                XmlHelper.EnumAttribute<ActorOperator>(node, "o"), XmlHelper.FloatAttribute(node, "v"));

            // Entries are set by indexer, so a modification equal to an earlier key replaces its
            // time effect instead of throwing.
            result[m] = AbilityXmlHelper.GetActorTimeEffect(effects, node);
        }

        return result;
    }

    public static ActorTimeEffect GetActorTimeEffectWithoutDuration(List<string> effects, XmlNode node, string attr)
    {
        // Returns null without the named child; duration is never set, only dummy and the prefab
        // from the 1-based index.
        XmlNode te = node.SelectSingleNode(attr);
        ActorTimeEffect actorTimeEffect = null;
        if(null != te)
        {
            actorTimeEffect = new ActorTimeEffect();
            actorTimeEffect.dummy = XmlHelper.EnumAttribute<DummyMgr.Type>(te, "dummy");
            actorTimeEffect.prefabName = effects[XmlHelper.IntAttribute(te, "i") - 1];
        }
        return actorTimeEffect;
    }

    public static ActorTimeEffect GetActorTimeEffect(List<string> effects, XmlNode node, string attr, bool checkParentNode)
    {
        // Returns an object even when the named child is absent, with prefabName unset. With
        // checkParentNode true the duration is the parent's "d" as read, whether or not the child
        // exists; with false it is set only when the child exists, from FloatOrInfinityAttribute
        // on the parent.
        ActorTimeEffect actorTimeEffect = new ActorTimeEffect();
        if(checkParentNode)
        {
            actorTimeEffect.duration = XmlHelper.FloatOrNegativeAttribute(node, "d");
        }
        XmlNode te = node.SelectSingleNode(attr);
        if(null != te)
        {
            actorTimeEffect.dummy = XmlHelper.EnumAttribute<DummyMgr.Type>(te, "dummy");
            actorTimeEffect.prefabName = effects[XmlHelper.IntAttribute(te, "i") - 1];

            if(checkParentNode)
            {
                float duration = XmlHelper.FloatOrNegativeAttribute(node, "d");
                if(0.0f < duration)
                {
                    actorTimeEffect.duration = duration;
                }
            }else
            {
                actorTimeEffect.duration = XmlHelper.FloatOrInfinityAttribute(node, "d");
            }
        }
        return actorTimeEffect;
    }

    public static ActorTimeEffect GetActorTimeEffect(List<string> effects, XmlNode node)
    {
        // Used for children of mod_to_target: the effect element is "effect" and its duration
        // comes from the modification node's own "d".
        return AbilityXmlHelper.GetActorTimeEffect(effects, node, "effect", true);
    }

    public static void AddOffHandModifications(List<ActorModification> modifications)
    {
        if (modifications == null) { return; }
        // Off-hand copies are gathered separately and appended afterwards, so the scan never sees
        // its own additions and each original yields at most one copy. E.g. [A, B] where only A's
        // property has an off-hand counterpart A' becomes [A, B, A']; a null list is left as is.
        List<ActorModification> listOffHandModification = new List<ActorModification>();
        modifications.ForEach(delegate(ActorModification m) {
            ActorProperty offHandProperty = ActorConfCalculator.GetOffHandProperty(m.property_);
            if(ActorProperty.UNDEFINED != offHandProperty)
            {
                listOffHandModification.Add(new ActorModification(offHandProperty, m.operator_, m.value_));
            }
        });
        listOffHandModification.ForEach(delegate(ActorModification m) {
            modifications.Add(m);
        });
    }
}
