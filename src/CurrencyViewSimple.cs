/*
 * Fills a simple currency tile. It stretches the currency texture over the whole sprite, colours
 * the background by rarity from the shop config (magenta when the App isn't initialized), and
 * shows the quantity as text.
 */
using UnityEngine;

public class CurrencyViewSimple : MonoBehaviour {
	public SpriteText counterText;
	public PackedSprite backgroundSprite;
	public SimpleSprite mainSprite;
	
	public CurrencyViewSimple ()
	{
	}

    public void SetCurrency(CurrencyRef currencyRef, int quantity)
    {
        Texture2D image = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Currency/" + currencyRef.texture);
        this.mainSprite.SetTexture(image);
        this.mainSprite.SetUVs(new Rect(0f, 0f, 1f, 1f));

        if( App.IsInitialized() )
        {
            this.backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int)currencyRef.rarity];
        }
        else
        {
            this.backgroundSprite.Color = Color.magenta;
        }
		this.counterText.Text = quantity.ToString();
    }
}
