/*
 * Fills a floating loot popup with an icon, a caption and a frame colour for one of three kinds of
 * loot: an item, a currency amount, or soft or hard money. Each setter loads its icon from a path
 * under the UI textures folder. If that texture cannot be loaded, the setter returns early and the
 * caption keeps its old text. SetRarity picks the frame colour by indexing the shop config's list
 * of rarity colours.
 */
using UnityEngine;

public class LootView : UIFloating
{
	public SlicedSprite frame;
	public SimpleSprite image;
	
	//////////////////////////////////////////////////
	// Public methods
	//////////////////////////////////////////////////
	
	public void SetItem(ItemRef itemRef)
	{
		string path = App.uiTexturesPath + "Items/" + itemRef.texture;
		Texture2D NewItemImage = AssetBundlesUtils.CheckLoadAndInstantiateTexture(path);
		if (NewItemImage == null) {
			return;
		}
		
		
		image.SetTexture(NewItemImage);
		image.SetUVs(new Rect(0, 0, 1, 1));
		
		ItemProperties props = new ItemProperties(itemRef);
		captionText = props.GetFullItemNameLocalized(false);
		
		SetRarity((int)itemRef.rarity);
	}
	
	public void SetCurrency(PlayerData.Currency currency)
	{
		CurrencyRef currencyRef = Reference.Find<CurrencyRef>(currency.refId);
		string path = App.uiTexturesPath + "Currency/" + currencyRef.texture;
		Texture2D NewItemImage = AssetBundlesUtils.CheckLoadAndInstantiateTexture(path);
		if (NewItemImage == null) {
			return;
		}
		
		
		image.SetTexture(NewItemImage);
		image.SetUVs(new Rect(0, 0, 1, 1));
		
		string text = Zenmetor.Localization.Strings.GetString("{0}: + {1}");
		captionText = string.Format(text, currencyRef.name, currency.amount.ToString());
		
		SetRarity((int)currencyRef.rarity);
	}
	
	public void SetMoney(bool hard, int quantity)
	{
		string texturePath = string.Empty;
		string captionText = string.Empty;
		if (hard)
		{
			captionText = Zenmetor.Localization.Strings.GetString("IDS_LOOT_FLOATING_TEXT_GEMS");
			texturePath = App.uiTexturesPath + "Currency/HC";
			SetRarity(2);
		}
		else
		{
			captionText = Zenmetor.Localization.Strings.GetString("+ {0} coins");
			texturePath = App.uiTexturesPath + "Currency/coins_icon";
			SetRarity(0);
		}
		
		// Rarity is applied above, before this load, so a missing texture still recolours the
		// frame but leaves the caption as it was.
		Texture2D currencyImage = AssetBundlesUtils.CheckLoadAndInstantiateTexture(texturePath);
		if (currencyImage == null)
		{
			return;
		}
		
		image.SetTexture(currencyImage);
		image.SetUVs(new Rect(0, 0, 1, 1));
		
		// The local captionText holds the localized format string, and this.captionText is the
		// inherited caption field; with a format of "+ {0} coins" and a quantity of 30 it becomes
		// "+ 30 coins".
		this.captionText = string.Format(captionText, quantity.ToString());
	}
	
	private void SetRarity(int rarity)
	{
		if (App.IsInitialized())
		{
			// Rarity is used directly as an index, so it must lie within the configured colour
			// list; magenta marks a frame shown before the app is initialised.
			frame.Color = App.Conf().shopConfig.rarityItemsColours[rarity];
		}
		else
		{
			frame.Color = Color.magenta;
		}
	}
}
