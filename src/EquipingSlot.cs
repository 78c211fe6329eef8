using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This component represents a character's slot in Inventory. 
/// It should has some parent with EquipingSlotInitializer component that sets up a slot and allows setting some properties.
/// Attached script: _project/Prefabs/EquipingSlot
/// </summary>
public class EquipingSlot : MonoBehaviour
{
	/// <summary>
	/// Type of a GUI slot.
	/// </summary>
	public ItemSlotGUI guiSlot = ItemSlotGUI.NONE;
	
    private ItemView _itemView;
    private MetaItem _item;
    
    private bool _selected = true;
    
	/// <summary>
	/// ButtonProcessor component of the button.
	/// </summary>
	public ButtonProcessor slotButton;
	/// <summary>
	/// Transform of a placeholder where an ItemView is to be instantiated.
	/// </summary>
	public Transform itemPlaceholder;
	/// <summary>
	/// Transform of a selection frame. This game object will be turned off in inactive state. 
	/// It means the game object is not visible on the scene and will not be rendered.
	/// </summary>
	public Transform selectionFrame;
	
	public GameObject hidingSprite;
	public SpriteText slotLabel;
    
	/// <summary>
	/// Occurs when slot button is pressed.
	/// </summary>
    public event System.Action<ItemSlotGUI> OnGUISlotPressed;
    	
    /// <summary>
    /// Returns a list of ItemSlotGUI objects according to some ItemSlot.
    /// A lot of slots (ItemSlotGUI) have similar patterns of behaviour, these patterns combined to ItemSlot.
	/// This method transforms an ItemSlot to a list of ItemSlotGUI.
    /// </summary>
    public static List<ItemSlotGUI> AccordingSlots(ItemSlot slot)
    {
        // INVENTORY maps to NONE, and any value not listed returns an empty list.
        List<ItemSlotGUI> result = new List<ItemSlotGUI>();
        switch (slot)
        {
            case ItemSlot.BODY:
                result.Add(ItemSlotGUI.BODY);
                break;
            case ItemSlot.BOTH_HANDS:
                result.Add(ItemSlotGUI.MAIN_HAND);
                result.Add(ItemSlotGUI.OFF_HAND);
                break;
            case ItemSlot.FEETS:
                result.Add(ItemSlotGUI.FEETS);
                break;
            case ItemSlot.HEAD:
                result.Add(ItemSlotGUI.HEAD);
                break;
            case ItemSlot.INVENTORY:
                result.Add(ItemSlotGUI.NONE);
                break;
            case ItemSlot.JEWEL_1:
                result.Add(ItemSlotGUI.JEWEL_1);
                break;
            case ItemSlot.JEWEL_2:
                result.Add(ItemSlotGUI.JEWEL_2);
                break;
            case ItemSlot.MAIN_HAND:
                result.Add(ItemSlotGUI.MAIN_HAND);
                break;
            case ItemSlot.OFF_HAND:
                result.Add(ItemSlotGUI.OFF_HAND);
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Returns a default category of item according to a GUI slot type.
    /// </summary>
    public static ItemCategory AccordingDefaultCategory(ItemSlotGUI guiSlot)
    {
        // Both jewel slots share the JEWEL category.
        switch (guiSlot)
        {
            case ItemSlotGUI.BODY:
                return ItemCategory.BODY;
            case ItemSlotGUI.FEETS:
                return ItemCategory.FEETS;
            case ItemSlotGUI.HEAD:
                return ItemCategory.HEAD;
            case ItemSlotGUI.JEWEL_1:
                return ItemCategory.JEWEL;
            case ItemSlotGUI.JEWEL_2:
                return ItemCategory.JEWEL;
            case ItemSlotGUI.MAIN_HAND:
                return ItemCategory.MAIN_HAND;
            case ItemSlotGUI.OFF_HAND:
                return ItemCategory.OFF_HAND;
            default:
                return ItemCategory.NONE;
        }
    }
    
    /// <summary>
    /// A meta item that is already equipped it this slot.
    /// </summary>
    public MetaItem item
    {
        get
        {
            return _item;
        }
        // Setting the item also refreshes the view, so Init must have created _itemView first.
        set
        {
            _item = value;
            SetItem(value);
        }
    }
    
    
    /// <summary>
    /// Gets or sets a value indicating whether the slot is selected or not.
    /// If the slot is selected, selectionFrame becomes visible on the screen. 
    /// </summary>
    public bool selected
    {
        get
        {
            return _selected;
        }
        // The frame is hidden by moving it to layer 0, which the UI camera presumably does not
        // render, rather than by deactivating it.
        set
        {
            _selected = value;
            if (value)
            {
                selectionFrame.gameObject.layer = UIContext.UI_LAYER_ID;
            }
            else
            {
                selectionFrame.gameObject.layer = 0;
            }
        }
    }
    
    /// <summary>
    /// Must run once before item is assigned. Calling it again would add another ItemView and a
    /// duplicate press handler.
    /// </summary>
    public void Init()
    {
        slotButton.OnButtonPressed += SlotButtonPressed;

        _itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = itemPlaceholder;
        _itemView.transform.localPosition = Vector3.zero;

        _itemView.ResetItem();

        selected = false;
    }

    private void SetItem(MetaItem metaItem)
    {
        // This checks the item property, which was already set to metaItem by the setter, so both
        // names refer to the same item here.
        if (item == null)
        {
            _itemView.ResetItem();
        }
        else
        {
            _itemView.SetItem(metaItem.item);
        }
    }
    /// <summary>
    /// Sets a visibility of hidingSprite. If hided is true, a player cannot see the hidingSprite.
	/// If <paramref name="hided"/> is false, a player can see the hidingSprite.
    /// </summary>
    public void SetHided(bool hided)
    {
        if (hidingSprite != null)
        {
            // Despite the name, a value of true activates the hiding sprite and false deactivates
            // it.
            hidingSprite.SetActiveRecursively(hided);
        }
    }

    private void SlotButtonPressed()
    {
        LangUtils.InvokeEvent(this.OnGUISlotPressed, guiSlot);
    }
}
