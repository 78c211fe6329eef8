/*
 * Builds the text of an item's description label. It starts with a main-property line holding the
 * value and its maximum, then adds an effect sentence filled from the item's effect values. When a
 * second ItemProperties is given, numbers are compared against it, with gains tagged green and
 * losses red in SpriteText colour markup. The one- and two-argument overloads funnel into the
 * three-argument SetItem, which calls EffectDescription for the last part.
 */
using UnityEngine;

using Localization = Zenmetor.Localization.Strings;

/// <summary>
/// Awake fetches the SpriteText this attribute keeps on the same object, and every SetItem writes
/// only to it.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class ItemDescriptionLabel : MonoBehaviour {
	
	private SpriteText _spriteText;
	
	void Awake() {
		
		_spriteText = GetComponent<SpriteText>();
	}
	
	public void SetItem(ItemProperties itemProperties) {
		
		if (itemProperties == null) {
			
			_spriteText.Text = string.Empty;
			
		} else {
			SetItem(itemProperties, null);
		}
		
	}

	public void SetItem(ItemProperties itemProperties, ItemProperties compareProperties) {
        SetItem(itemProperties, compareProperties, false);
    }

	public void SetItem(ItemProperties itemProperties, ItemProperties compareProperties, bool showRandomEffectDescr) {

		if (itemProperties == null) {
			_spriteText.Text = string.Empty;
			return;
		}

		string description = string.Empty;

		// An UNDEFINED main property gets no first line, so the text starts straight with the
		// effect sentence.
		if (itemProperties.mainProperty != ActorProperty.UNDEFINED) {
			string mainPropertyMarker = string.Empty;

			// Only DAMAGE, MAGIC_DAMAGE and DEFENCE have a marker; any other main property is
			// written with an empty one.
			if (itemProperties.mainProperty == ActorProperty.DAMAGE)
				mainPropertyMarker = "{: ";
			else if (itemProperties.mainProperty == ActorProperty.MAGIC_DAMAGE)
				mainPropertyMarker = "|: ";
			else if (itemProperties.mainProperty == ActorProperty.DEFENCE)
				mainPropertyMarker = "}: ";

			// The value and the maximum are rounded up, so 12.2 is shown as 13, and the
			// comparisons below use these rounded numbers.
			int itemMainProperty = Mathf.CeilToInt(itemProperties.mainPropertyValue);
			int itemMaxMainProperty = Mathf.CeilToInt(itemProperties.itemRef.maxMainProperty);

			// The comparison applies only when both items share the same main property; otherwise
			// the plain form is used even with a compare item. For example, 13 against 10 gives 13
			// followed by a green (+3), while 8 against 10 gives 8 followed by a red (-2).
			if (compareProperties != null && itemProperties.mainProperty == compareProperties.mainProperty) {

				int compareItemMainProperty = Mathf.CeilToInt(compareProperties.mainPropertyValue);
				int compareItemMaxMainProperty = Mathf.CeilToInt(compareProperties.itemRef.maxMainProperty);

				if (itemMainProperty > compareItemMainProperty) {
					description = description +
						mainPropertyMarker + itemMainProperty + 
						"RGBA(0,1,0,1)" + "(+" + (itemMainProperty - compareItemMainProperty) + ")[#]";
				} else if (itemMainProperty == compareItemMainProperty) {
					description = description +
						mainPropertyMarker + itemMainProperty;
				} else if (itemMainProperty < compareItemMainProperty) {
					description = description +
						mainPropertyMarker + itemMainProperty +
						"RGBA(1,0,0,1)" + "(-" + (compareItemMainProperty - itemMainProperty) + ")[#]";
				}

				description = description + " ` ";
				description = description + Localization.GetString("MAX: ");

				// The maximum gets no difference, only a colour: green when higher, red when lower
				// and plain when equal.
				if (itemMaxMainProperty > compareItemMaxMainProperty) {
					description = description + "RGBA(0,1,0,1)" + itemMaxMainProperty + "[#]";
				} else if (itemMaxMainProperty == compareItemMaxMainProperty) {
					description = description + itemMaxMainProperty;
				} else if (itemMaxMainProperty < compareItemMaxMainProperty) {
					description = description + "RGBA(1,0,0,1)" + itemMaxMainProperty + "[#]";
				}
			} else {
				description = description + mainPropertyMarker + itemMainProperty;
				description = description + " ` ";
				description = description + Localization.GetString("MAX: ");
				description = description + itemMaxMainProperty;
			}

			// Separates the main-property line from the effect text appended after it.
			description = description + "\n";
		}

		description = description + EffectDescription(itemProperties, compareProperties, showRandomEffectDescr);

		_spriteText.Text = description;

	}

	/// <summary>
	/// Formats effectRef.description with three arguments, so effectValues must hold at least three
	/// entries whenever an effect ref exists.
	/// </summary>
	private string EffectDescription(ItemProperties itemProperties, ItemProperties compareItemProperties, bool showRandomEffectDescr) {

		ItemEffectRef effectRef = itemProperties.itemEffectRef;
		ItemEffectRef compareEffectRef = null;

		if (compareItemProperties != null) {
			compareEffectRef = compareItemProperties.itemEffectRef;
		}

		// With no effect ref, the item reference's own description is returned unformatted.
		if (effectRef == null) {
			return itemProperties.itemRef.description;
		}

		if (compareEffectRef == null) {

			return string.Format(effectRef.description,
			                     Mathf.RoundToInt(itemProperties.effectValues[0]),
			                     Mathf.RoundToInt(itemProperties.effectValues[1]),
			                     Mathf.RoundToInt(itemProperties.effectValues[2]));

		} else {

			// Different effect refs (compared by reference) and effects the two items already
			// share both get plain rounded values with no differences.
			if (effectRef != compareEffectRef) {
				return string.Format(effectRef.description,
				                     Mathf.RoundToInt(itemProperties.effectValues[0]),
				                     Mathf.RoundToInt(itemProperties.effectValues[1]),
				                     Mathf.RoundToInt(itemProperties.effectValues[2]));
			}

			if (itemProperties.EffectsEquals(compareItemProperties)) {
				return string.Format(effectRef.description,
				                     Mathf.RoundToInt(itemProperties.effectValues[0]),
				                     Mathf.RoundToInt(itemProperties.effectValues[1]),
				                     Mathf.RoundToInt(itemProperties.effectValues[2]));
			}

			string one, two, three;

            // Each argument becomes a string with a leading space, the rounded value and a
            // coloured difference. The branch is chosen on the raw floats but the difference on
            // the rounded ones. So 5.4 against 4.6 takes the green branch and shows (+0), since
            // both round to 5, and an equal value is also shown green with (+0).
            one = itemProperties.effectValues[0] >= compareItemProperties.effectValues[0] ? 
                string.Format(" {0}RGBA(0,1,0,1) (+{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[0]),
                              (Mathf.RoundToInt(itemProperties.effectValues[0]) - 
	                          Mathf.RoundToInt(compareItemProperties.effectValues[0]))) :
                string.Format(" {0}RGBA(1,0,0,1) (-{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[0]),
	                          (Mathf.RoundToInt(compareItemProperties.effectValues[0]) - 
	                           Mathf.RoundToInt(itemProperties.effectValues[0])));

            two = itemProperties.effectValues[1] >= compareItemProperties.effectValues[1] ?
                string.Format(" {0}RGBA(0,1,0,1) (+{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[1]),
                              (Mathf.RoundToInt(itemProperties.effectValues[1]) -
                          Mathf.RoundToInt(compareItemProperties.effectValues[1]))) :
                string.Format(" {0}RGBA(1,0,0,1) (-{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[1]),
                          (Mathf.RoundToInt(compareItemProperties.effectValues[1]) -
                           Mathf.RoundToInt(itemProperties.effectValues[1])));

            three = itemProperties.effectValues[2] >= compareItemProperties.effectValues[2] ?
                string.Format(" {0}RGBA(0,1,0,1) (+{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[2]),
                              (Mathf.RoundToInt(itemProperties.effectValues[2]) -
                          Mathf.RoundToInt(compareItemProperties.effectValues[2]))) :
                string.Format(" {0}RGBA(1,0,0,1) (-{1})[#]", Mathf.RoundToInt(itemProperties.effectValues[2]),
                          (Mathf.RoundToInt(compareItemProperties.effectValues[2]) -
                           Mathf.RoundToInt(itemProperties.effectValues[2])));

            return string.Format(effectRef.description, one, two, three);

		}
	}

}
