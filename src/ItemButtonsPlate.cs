/*
 * Drives the two action buttons and the price plate shown under an item. Init turns a MetaItem's
 * state flags and slot into one of four modes, shows and restyles the buttons and price for that
 * mode, and stores the mode. Later presses of the "top" or "bottom" button are then turned into
 * the matching Buy, Upgrade, Unequip, Sell or Equip event. Awake must run before Init, since Init
 * works on the buttons Awake creates, and each Init replaces the texts and colours given at
 * creation.
 */
using UnityEngine;
using System;
using Zenmetor;

using Localization = Zenmetor.Localization.Strings;

public class ItemButtonsPlate : MonoBehaviour {

	/// <summary>
	/// Chosen by Init and read by Handle_ButtonPressed; it decides which buttons are visible and
	/// which event each id raises.
	/// </summary>
	private enum GuiMode {
		EMPTY,
		INSHOP,
		EQUIPED,
		UNEQUIPED,
	}
	
	public event Action SellButtonPressed;
	public event Action EquipButtonPressed;
	public event Action BuyButtonPressed;
	public event Action UpgradeButtonPressed;
	public event Action UnequipButtonPressed;
	
	private CustomButton topButton;
	private CustomButton bottomButton;
	
	public Transform topButtonPlaceholder;
	public Transform bottomButtonPlaceholder;
	
	public GameObject buyPlate;

	public GameObject regularBackground;
	public GameObject discountBackground;
	
	public SpriteText priceLabel;
	
	/// <summary>
	/// HC is shown when the shop item's currency equals "hard", and SC for every other value; oldHC
	/// and oldSC follow the same rule beside oldPriceLabel.
	/// </summary>
	public Transform SC;
	public Transform HC;
	
	public SpriteText oldPriceLabel;
	
	public Transform oldSC;
	public Transform oldHC;
	
	private GuiMode _currentMode;
	
	void Awake() {
		// The ids given here ("top", "bottom") are the strings Handle_ButtonPressed receives, so
		// they must match its checks.
		topButton = CustomButton.CreateButton(
			CustomButton.Size.small,
			CustomButton.Colour.GREEN,
			Localization.GetString("Equip"),
			"top");
		topButton.transform.parent = topButtonPlaceholder;
		topButton.transform.localPosition = Vector3.zero;
		topButton.OnIdButtonPressed += Handle_ButtonPressed;
		
		bottomButton = CustomButton.CreateButton(
			CustomButton.Size.small,
			CustomButton.Colour.GREEN,
			Localization.GetString("Buy"),
			"bottom");
		bottomButton.transform.parent = bottomButtonPlaceholder;
		bottomButton.transform.localPosition = Vector3.zero;
		bottomButton.OnIdButtonPressed += Handle_ButtonPressed;
	}
	
	/// <summary>
	/// In INSHOP only bottom reacts (Buy); EQUIPED maps top to Upgrade and bottom to Unequip;
	/// UNEQUIPED maps top to Sell and bottom to Equip; EMPTY raises nothing.
	/// </summary>
	private void Handle_ButtonPressed(string id) {
		switch(_currentMode) {
		case GuiMode.INSHOP:
			if (id == "bottom") {
				LangUtils.InvokeEvent(BuyButtonPressed);
			}
			break;
		case GuiMode.EQUIPED:
			if (id == "top") {
				LangUtils.InvokeEvent(UpgradeButtonPressed);
			} else if (id == "bottom") {
				LangUtils.InvokeEvent(UnequipButtonPressed);
			}
			break;
		case GuiMode.UNEQUIPED:
			if (id == "top") {
				LangUtils.InvokeEvent(SellButtonPressed);
			} else if (id == "bottom") {
				LangUtils.InvokeEvent(EquipButtonPressed);
			}
			break;
		}
	}
	
	public void Init(MetaItem metaItem) {
		
		// Everything starts hidden, so each mode below turns on only what it uses and no button or
		// plate left from a previous item stays visible.
		UnityUtils.SetVisible(topButton.gameObject, false);
		UnityUtils.SetVisible(bottomButton.gameObject, false);
		UnityUtils.SetVisible(buyPlate.gameObject, false);
		
		_currentMode = GuiMode.EMPTY;
		
		// Null or the EMPTY flag wins over every other flag, and INSHOP counts only while OWNED is
		// absent. An owned item is UNEQUIPED in the INVENTORY slot and EQUIPED in any other slot;
		// a state with neither INSHOP nor OWNED stays EMPTY.
		if (metaItem == null || metaItem.state.Has(MetaItem.State.EMPTY)) {
			
			_currentMode = GuiMode.EMPTY;
			
		} else if (metaItem.state.Has(MetaItem.State.INSHOP) && !metaItem.state.Has(MetaItem.State.OWNED)) {
			
			_currentMode = GuiMode.INSHOP;
			
		} else if (metaItem.state.Has(MetaItem.State.OWNED)) {
			//equiped
			if (metaItem.item.slot == ItemSlot.INVENTORY) {
				_currentMode = GuiMode.UNEQUIPED;
			} else {
				_currentMode = GuiMode.EQUIPED;
			}
			
		}
		
		switch(_currentMode) {
			
		case GuiMode.EMPTY:
			
			return;
			
		case GuiMode.INSHOP:
			
			UnityUtils.SetVisible(bottomButton.gameObject, true);
			bottomButton.size = CustomButton.Size.small;
			bottomButton.colour = CustomButton.Colour.GREEN;
			bottomButton.SetText(Localization.GetString("Buy"));
			bottomButton.blinking = true;
			
			UnityUtils.SetVisible(buyPlate.gameObject, true);
			
			// On sale the discount background and the old price appear beside the new one; for
			// example, oldPrice 100 and price 80 put 100 in oldPriceLabel and 80 in priceLabel.
			if (metaItem.shopItem.OnSale()) {
				UnityUtils.SetVisible(regularBackground.gameObject, false);
				UnityUtils.SetVisible(discountBackground.gameObject, true);
				UnityUtils.SetVisible(oldPriceLabel.gameObject, true);
				oldPriceLabel.Text = metaItem.shopItem.oldPrice.ToString();
				priceLabel.Text = metaItem.shopItem.price.ToString();
				
				if (metaItem.shopItem.currency == "hard") {
					UnityUtils.SetVisible(oldHC.gameObject, true);
					UnityUtils.SetVisible(oldSC.gameObject, false);
				} else {
					UnityUtils.SetVisible(oldHC.gameObject, false);
					UnityUtils.SetVisible(oldSC.gameObject, true);
				}
				
			} else {
				
				UnityUtils.SetVisible(discountBackground.gameObject, false);
				UnityUtils.SetVisible(regularBackground.gameObject, true);
				UnityUtils.SetVisible(oldPriceLabel.gameObject, false);
				priceLabel.Text = metaItem.shopItem.price.ToString();
				
			}
			
			if (metaItem.shopItem.currency == "hard") {
				UnityUtils.SetVisible(HC.gameObject, true);
				UnityUtils.SetVisible(SC.gameObject, false);
			} else {
				UnityUtils.SetVisible(HC.gameObject, false);
				UnityUtils.SetVisible(SC.gameObject, true);
			}
			
			break;
			
		case GuiMode.UNEQUIPED:
			
			UnityUtils.SetVisible(bottomButton.gameObject, true);
			bottomButton.size = CustomButton.Size.small;
			bottomButton.colour = CustomButton.Colour.SEA;
			bottomButton.SetText(Localization.GetString("Equip"));
			
			UnityUtils.SetVisible(topButton.gameObject, true);
			topButton.size = CustomButton.Size.small;
			topButton.colour = CustomButton.Colour.BLACK;
			topButton.SetText(Localization.GetString("Sell"));
			
			break;
			
		case GuiMode.EQUIPED:
			
			UnityUtils.SetVisible(topButton.gameObject, true);
			topButton.size = CustomButton.Size.small;
			topButton.colour = CustomButton.Colour.GREEN;
			topButton.SetText(Localization.GetString("Upgrade"));
			
			UnityUtils.SetVisible(bottomButton.gameObject, true);
			bottomButton.size = CustomButton.Size.small;
			bottomButton.colour = CustomButton.Colour.SEA;
			bottomButton.SetText(Localization.GetString("Unequip"));
			
			break;
			
		}
		
		
		
	}
}
