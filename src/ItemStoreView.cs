/*
 * Puts a rarity texture, loaded from the UI textures path plus the rarity string, on the first
 * child sprite; Init must run first because it finds that sprite.
 */
using UnityEngine;

public class ItemStoreView : MonoBehaviour
{
	private SimpleSprite _backgroundSprite;
	
	//////////////////////////////////////////////////
	// Public methods
	//////////////////////////////////////////////////
	public void Init()
	{
		_backgroundSprite = gameObject.GetComponentInChildren<SimpleSprite>();
	}
	
	public void SetRarity(string rarity)
	{
		Texture2D rarityRingTexture = AssetBundlesUtils.LoadTexture(App.uiTexturesPath + rarity) as Texture2D;
		_backgroundSprite.SetTexture(rarityRingTexture);
		_backgroundSprite.SetUVs(new Rect(0, 0, 1, 1));
	}
}
