/*
 * Shows one item as a name, a description, a rarity-coloured background and an ItemView built in
 * Awake; SetItem fills them from a MetaItem, optionally compared against a second one.
 */
using UnityEngine;

public class ItemCraftElement : MonoBehaviour {
	
	private ItemView _itemView;
	private MetaItem _metaItem;
	
	public ItemView itemView { get { return _itemView; } }
	public MetaItem metaItem { get { return _metaItem; } }
	
	public PackedSprite rarityBackground;
	public ItemDescriptionLabel descriptionLabel;
	public SpriteText nameText;
	
	void Awake() {
		
		_itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = UnityUtils.FindChild(gameObject, "ViewPlaceholder").transform;
        _itemView.transform.localPosition = Vector3.zero;
		_itemView.showUpgrade = false;
	}
	
	public void SetItem(MetaItem metaItem) {
		SetItem(metaItem, null);
	}
	
	public void SetItem(MetaItem metaItem, MetaItem compareItem) {
		
		// A null item is ignored, and the previous contents stay on screen.
		if (metaItem == null) {
			return ;
		}
		
		_metaItem = metaItem;
		
		// For an EMPTY item the ItemView is left untouched; only the texts are cleared and the
		// background takes the first rarity colour.
		if (metaItem.state.Has(MetaItem.State.EMPTY)) {
			
			nameText.Text = string.Empty;
			descriptionLabel.SetItem(null);
			rarityBackground.Color = App.Conf().shopConfig.rarityColours[0];
			
		} else {
			
			nameText.Text = metaItem.itemProperties.GetFullItemNameLocalized();
            if (compareItem != null) {
			    descriptionLabel.SetItem(metaItem.itemProperties, compareItem.itemProperties);
            } else {
                descriptionLabel.SetItem(metaItem.itemProperties);
            }
			rarityBackground.Color = App.Conf().shopConfig.rarityColours[(int)metaItem.itemRef.rarity];
			
            // An owned item passes its instance, which lets the view show its upgrade level; any
            // other item passes only its reference id.
            if (metaItem.state.Has(MetaItem.State.OWNED)) {
			    _itemView.SetItem(metaItem.item);
            } else {
                _itemView.SetItem(metaItem.itemRef.id);
            }
		}
	}
}
