/// <summary>
/// Collects an item's display data, either base values from an ItemRef or upgraded values from an
/// Item instance. effectValues stays three zeros when no effect applies.
/// </summary>
public class ItemProperties
{
	public ItemRef itemRef;
	public ItemEffectRef itemEffectRef;
	public ActorProperty mainProperty;
	public float mainPropertyValue;
	public float[] effectValues = new float[3];

	public ItemProperties(ItemRef itemRef)
	{
		itemEffectRef = itemRef.effectId.Length > 0 ? ItemEffectRef.Find(itemRef.effectId, true) : null;
		if (itemEffectRef != null)
		{
			effectValues = itemRef.values;
		}

		itemRef.GetMainProperty(out mainProperty, out mainPropertyValue);
		this.itemRef = itemRef;
	}

	public ItemProperties(Item item, CoreContext core)
	{
		ActorItemEffectProfile profile = item.GetItemEffect();
		if (profile != null)
		{
			itemEffectRef = profile.reference;
			effectValues = profile.values;
		}

		itemRef = Reference.Get<ItemRef>(item.refId);

		item.GetMainProperty(out mainProperty, out mainPropertyValue, core);
	}

	public string GetFullItemNameLocalized(bool showRandomEffect = false)
	{
		if (itemEffectRef != null && !showRandomEffect)
		{
			string template = Zenmetor.Localization.Strings.GetString("{0}{1}");
			return string.Format(template, itemRef.name, itemEffectRef.name);
		}
		
		return itemRef.name;
	}

	/// <summary>
	/// Compares only the first three values; a shorter values array causes
	/// IndexOutOfRangeException.
	/// </summary>
	public bool EffectsEquals(ItemProperties property)
	{
		return effectValues[0] == property.effectValues[0] && effectValues[1] == property.effectValues[1] && effectValues[2] == property.effectValues[2];
	}
}
