/*
 * Shows the item in the selected slot with its view, name and description, or a no-item label when
 * the item is missing or not owned. Awake instantiates the item view and the upgrade button; the
 * unequip button is only created when the flag below is false. Button presses raise events that
 * carry the current item, which ItemsScreenGui handles.
 */
using UnityEngine;

public class SelectedItemPreview : MonoBehaviour
{

    private CustomButton upgradeButton;

    /// <summary>
    /// Stays null while DEFINE_disable_unequip is true; Awake and OnDestroy both check that flag,
    /// so creating and unsubscribing this button stay paired.
    /// </summary>
    private CustomButton unequipButton;

    // hide unequip button
    private bool DEFINE_disable_unequip = true;


    public Transform itemViewOffset;
    public SpriteText itemNameText;
    public ItemDescriptionLabel itemDescriptionLabel;
    public GameObject buttonsPlate;
    public GameObject previewElements;
    public GameObject noItemLabel;

    public Transform topPlaceholder;
    public Transform bottomPlaceholder;
    
    public UIAnimationCurves shiner;
    
    private ItemView _itemView;

    private MetaItem _currentItem;
    public MetaItem currentItem
    {
        get { return _currentItem; }
        set 
        { 
            _currentItem = value;

            // An unowned item is treated like no item, so only owned items ever reach the view and
            // labels.
            if (value == null || !value.state.Has(MetaItem.State.OWNED))
            {
                _itemView.ResetItem();
                UnityUtils.SetVisible(previewElements.gameObject, false);
                UnityUtils.SetVisible(noItemLabel.gameObject, true);
            }
            else
            {
                UnityUtils.SetVisible(previewElements.gameObject, true);
                UnityUtils.SetVisible(noItemLabel.gameObject, false);
                _itemView.SetItem(value.item);
                itemNameText.Text = value.itemProperties.GetFullItemNameLocalized(false);
                itemDescriptionLabel.SetItem(value.itemProperties);
            }
        }
    }

    public event System.Action<MetaItem> upgradeButtonTapped;
    public event System.Action<MetaItem> unequipButtonTapped;

    void Awake()
    {
        _itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = itemViewOffset.transform;
        _itemView.transform.localPosition = new Vector3(0, 0, -3);
        // Assigned only after _itemView exists, because the setter calls ResetItem on it.
        currentItem = null;
        upgradeButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN,
                                           Zenmetor.Localization.Strings.GetString("Upgrade"), "upgrade", true);
        upgradeButton.transform.parent = bottomPlaceholder;

        upgradeButton.transform.localPosition = Vector3.zero;

        upgradeButton.OnButtonPressed += UpgradeItem;

        if (DEFINE_disable_unequip == false)
        {
            unequipButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.SEA,
                                           Zenmetor.Localization.Strings.GetString("Unequip"), "unequip", false);
            unequipButton.transform.parent = topPlaceholder;

            unequipButton.transform.localPosition = Vector3.zero;

            unequipButton.OnButtonPressed += UneqipItem;
        }
    }

    void Start()
    {
        if (shiner != null)
        {
            shiner.CollectElements();
            shiner.Play();
        }
    }

    void OnDestroy()
    {
        upgradeButton.OnButtonPressed -= UpgradeItem;
        if (DEFINE_disable_unequip == false)
        {
            unequipButton.OnButtonPressed -= UneqipItem;
        }

        // Setting both events to null drops every subscriber, including ItemsScreenGui's handlers.
        upgradeButtonTapped = null;
        unequipButtonTapped = null;
            
        _currentItem = null;
        GameObject.Destroy(_itemView);
        _itemView = null;
    }

    private void UneqipItem()
    {
        // The item passed on may be null when nothing is shown.
        LangUtils.InvokeEvent<MetaItem>(unequipButtonTapped, currentItem);
    }

    private void UpgradeItem()
    {
        LangUtils.InvokeEvent<MetaItem>(upgradeButtonTapped, currentItem);
    }
}
