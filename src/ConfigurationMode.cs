using System;
using System.Collections.Generic;

public class ConfigurationMode : ActorItemEffectProfile
{
    private List<ActorModification> _modifications;

    /// <summary>
    /// Each configured modification's value_ is read as a 1-based index into values and replaced by
    /// that value, truncated to int by Convert.ToInt32.
    /// </summary>
    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _modifications = AbilityXmlHelper.GetList(conf.params_);

        // Only the first min(modifications, values) entries are rewritten; any later ones keep
        // their raw value_. Example: 3 modifications and 2 values rewrite entries 0 and 1.
        for (int i = Math.Min(_modifications.Count, values.Length), k = 0; k < i; k++)
        {
            // A value_ of 2 selects values[1]; value_ must lie between 1 and values.Length.
            int indexValue = (int)_modifications[k].value_ - 1;
            _modifications[k].value_ = Convert.ToInt32(values[indexValue]);
        }
    }

    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        // Modifications are built per slot on each call, so the stored list stays independent of
        // the hand.
        var tmpModifications = new List<ActorModification>();
        GetModifications(tmpModifications, slot);
        tmpModifications.ForEach(m => actor.GetState().confMgr.AddModification(m));
    }

    //Hardcoding the magic cause no other way used to apply equipment modifiers for off-hand
    //We have to check whether it's off-hand property or not and should add two modifications
    //
    //True - if we have to apply some general modification because the only item can be applied is placed to main-hand
    //  or two-handed and we want to get bonus of item for each of two slots(bows!)
    //
    //False - if we have to apply only off-hand modification because there's some item in main-hand,
    //  and we should't apply the bonus of item for slots other than off-hand equipping now
    public bool AddOffHandModification(ActorModification m, List<ActorModification> outModifications, ItemSlot slot)
    {
        // Properties with an off-hand counterpart yield up to two modifications, depending on the
        // slot.
        var isOffHandModifier = ActorConfCalculator.GetOffHandProperty(m.property_);
        if (isOffHandModifier != ActorProperty.UNDEFINED)
        {
            // Any slot other than main hand or both hands gets the off-hand property.
            if (slot != ItemSlot.MAIN_HAND && slot != ItemSlot.BOTH_HANDS)
            {
                outModifications.Add(new ActorModification(isOffHandModifier, m.operator_, m.value_));
            }
            // Any slot other than the off hand gets the general property, so a slot that is
            // neither main hand, both hands nor off hand gets both.
            if (slot != ItemSlot.OFF_HAND)
            {
                outModifications.Add(new ActorModification(m.property_, m.operator_, m.value_));
            }
            return true;
        }
        return false;
    }

    public override void GetModifications(List<ActorModification> outModifications, ItemSlot slot)
    {
        _modifications.ForEach(m =>
        {
            // Properties without an off-hand counterpart are copied unchanged, whatever the slot.
            if (!AddOffHandModification(m, outModifications, slot))
            {
                outModifications.Add(new ActorModification(m.property_, m.operator_, m.value_));
            }
        });
    }
}
