using System.Xml;

/// <summary>
/// Builds the whirlwind buff from a whirlwind child node. For one parsed duration it adds a
/// periodic whirlwind action, an attack-rate override, and the animation satellite. After that come
/// any extra modifications from the node's mod data.
/// </summary>
public class Buff_Whirlwind : ActorAbilityProfile
{
    protected override void InitParams(XmlNode data)
    {
        var whirlwind = XmlHelper.ChildNode(data, "whirlwind");
        var duration = AbilityXmlHelper.Duration(whirlwind);

        PermanentActionSatelite whirlwindSatelite = new PermanentActionSatelite()
        {
            period = AbilityXmlHelper.Period(whirlwind),
            doDelegate = new PermanentActionWhirlwind()
        };
        AddTimeSatelite(this, whirlwindSatelite, duration, ref actorSatelites);

        // Assigning 0 to ATTACKRATE for the same duration stops normal attacks while the periodic
        // action runs.
        AddModificationSatelite(this,
            new ActorModification(ActorProperty.ATTACKRATE,
            ActorOperator.ASSIGN, 0f),
            new ActorTimeEffect() { duration = duration },
            ref actorSatelites, false);

        // WhirlwindSatelite switches the actor's animations for the same duration.
        AddTimeSatelite(this, new WhirlwindSatelite(), duration, ref actorSatelites);

        var mods = AbilityXmlHelper.GetDictionaryWithTimeEffect(
            reference.effects,
            AbilityXmlHelper.Mod(whirlwind) as XmlElement);
        AddModificationSatelites(this, mods, ref actorSatelites);
    }
}
