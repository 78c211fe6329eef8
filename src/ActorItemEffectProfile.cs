/*
 * Creates item effect objects by reflection from the class name in an ItemEffectRef. It stores the
 * reference and values, then lets the subclass read them in Init. Apply and GetModifications do
 * nothing here and are hooks for subclasses.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Interface to explain the conversion from
/// profile for setToSlot to effect(Subclasses of this class)
/// </summary>
public class ActorItemEffectProfile
{
  public float[] values {  get; private set; }

  public ItemEffectRef reference {  get; private set; }

  public static ActorItemEffectProfile CreateInstance(ItemEffectRef reference, float[] values)
  {
    // The named class must derive from ActorItemEffectProfile and be found by Type.GetType;
    // otherwise creation or the next line fails.
    var target = System.Activator.CreateInstance(Type.GetType(reference.className)) as ActorItemEffectProfile;
    target.reference = reference;
    target.values = values;

    target.Init(reference, values);

    return target;
  }

  protected virtual void Init(ItemEffectRef conf, float[] values)
  { }

  public virtual void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
  {}

  public virtual void GetModifications(List<ActorModification> outModifications, ItemSlot slot)
  {}

}
