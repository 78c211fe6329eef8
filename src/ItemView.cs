/*
 * Shows an item icon on a rarity-coloured background, with optional upgrade-level plates and a
 * short flash. Each public SetItem overload reduces its input to a rarity and a texture name for
 * the private SetItem, and null or unknown input gives the empty look. The Item overload then adds
 * the current level and, when showUpgrade is set, the highest level the player can reach. Textures
 * come from Texture2DCache, and each one taken is released on the next change or in OnDestroy.
 */
using UnityEngine;
using Zenmetor.Localization;

using Localization = Zenmetor.Localization.Strings;

public class ItemView : MonoBehaviour
{

    public GameObject currentLevelPlate;
    public SpriteText currentLevelLabel;
    public GameObject availableLevelPlate;
    public SpriteText availableLevelLabel;
    public SimpleSprite itemSprite;
    public PackedSprite backgroundSprite;

    public bool showUpgrade = true;

    public enum SpecialContent
    {
        EMPTY,
        STAR,
		QUESTION,
    }

    private static float flashTime = 0.3f;
    private static float maxSaturation = 1f;

    private string _currentItemTextureName = string.Empty;
    private Material _itemMaterial;
    private float _flashTimeLeft;

    private static Rect rect = new Rect(0f, 0f, 1f, 1f);

    private void Awake()
    {
        // Unity's renderer.material gives this renderer its own material instance, so the flash
        // tint does not change other sprites.
        _itemMaterial = itemSprite.renderer.material;
    }

    public void Flash()
    {
		// When the quality setting disables interactive UI shaders, Flash does nothing.
		if(App.Instance().quality.UIInteractiveShadersEnabled)
        	_flashTimeLeft = flashTime;
    }

    private void Update()
    {
        if (_flashTimeLeft > 0f)
        {
            _flashTimeLeft -= Time.deltaTime;
            // The tint rises and falls once over the 0.3 seconds: cos(-1) ≈ 0.54 at the start,
            // cos(0) = 1 halfway and cos(1) ≈ 0.54 at the end, after which it is reset to black.
            float intensity = Mathf.Cos(-2 * (_flashTimeLeft / flashTime) + 1) * maxSaturation;
            Color newcol = new Color(intensity, intensity, intensity, 0f);
            _itemMaterial.SetColor("_TintColor", newcol);
            if (_flashTimeLeft < 0f)
            {
                _itemMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
            }
        }
    }

    public void SetSpecialContent(SpecialContent contentType)
    {
        switch (contentType)
        {
            case SpecialContent.EMPTY:
                SetItem(ItemRarity.RARITY_1, string.Empty);
                break;
            case SpecialContent.STAR:
                SetItem(ItemRarity.RARITY_1, "star");
                break;
		case SpecialContent.QUESTION:
			SetItem(ItemRarity.RARITY_1, "question");
			break;
        }
    }

    public void ResetItem()
    {
        SetItem(ItemRarity.RARITY_1, string.Empty);
    }

    public void SetItem(ItemShopItem item)
    {
        if (item == null)
        {
            SetItem(ItemRarity.RARITY_1, string.Empty);
            return;
        }
        SetItem(item.id);
    }

    public void SetItem(string refID)
    {
        ItemRef itemRef = Reference.Find<ItemRef>(refID);
        if (itemRef == null)
        {
            SetItem(ItemRarity.RARITY_1, string.Empty);
            return;
        }
        SetItem(itemRef);
    }

    public void SetItem(Item item)
    {
        if (item == null)
        {
            SetItem(ItemRarity.RARITY_1, string.Empty);
            return;
        }
        // The ItemRef SetItem hides the level plates, so the level calls must come after it.
        SetItem(Reference.Find<ItemRef>(item.refId));

        if (item.isUpgradable())
        {
            SetUpgradeLevel((int)item.upgrade);
            int availableLevel = GetAvailableUpgradeLevel(item, App.Instance());
            // The available plate appears only when the scan finds a level above the current one
            // and showUpgrade is on.
            if (availableLevel > (int)item.upgrade && showUpgrade)
            {
                SetAvailableUpgradeLevel(availableLevel);
            }
        }
        else
        {
            HideLevel();
        }
    }

    public void SetItem(ItemRef itemRef)
    {
        if (itemRef == null)
        {
            SetItem(ItemRarity.RARITY_1, string.Empty);
            return;
        }
        SetItem(itemRef.rarity, itemRef.texture);
    }

    private void SetItem(ItemRarity rarity, string texture)
    {
        HideLevel();
		// The previously held texture is released before a new one is taken, so the view holds at
		// most one cache reference.
		if(_currentItemTextureName != string.Empty)
			Texture2DCache.ReleaseTexture("Items/" + _currentItemTextureName);
        _currentItemTextureName = texture;
        // An empty texture name deactivates the whole view object and loads "transparent" instead.
        gameObject.SetActiveRecursively(texture != string.Empty);
        string textureName = "transparent";
        if (texture != string.Empty)
        {
            textureName = "Items/" + texture;
        }
        // Before App is initialised the config is not read, and magenta is used.
        if (App.IsInitialized())
        {
            backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int)rarity];
        }
        else
        {
            backgroundSprite.Color = Color.magenta;
        }
		itemSprite.SetTexture(Texture2DCache.GetTexture(textureName));
        itemSprite.SetUVs(rect);

    }

    private void ShowLevel() {
        UnityUtils.SetVisible(currentLevelPlate, true);
    }

    private void HideLevel() {
        UnityUtils.SetVisible(currentLevelPlate, false);
        UnityUtils.SetVisible(availableLevelPlate, false);
    }

    private void SetUpgradeLevel(int count)
    {
        ShowLevel();
        currentLevelLabel.Text = count.ToString();
    }

    private void SetAvailableUpgradeLevel(int level)
    {
        UnityUtils.SetVisible(availableLevelPlate, true);
        availableLevelLabel.Text = level.ToString();
    }

    private void OnDestroy()
    {
		if(_currentItemTextureName != string.Empty)
			Texture2DCache.ReleaseTexture("Items/" + _currentItemTextureName);
        _itemMaterial = null;
        _flashTimeLeft = 0f;
    }
	/// <summary>
	/// Scans levels from one above the current upgrade up to upgradeRefs.Count against the player's
	/// soft and other currencies. The first level i for which the holdings compare below
	/// GetUpgradePrice(current, i, rarity) ends the scan and returns i - 1. At upgrade 2, a stop at
	/// 4 returns 3, a stop at 3 returns 2, and no stop returns upgradeRefs.Count.
	/// </summary>
	public static int GetAvailableUpgradeLevel(Item item, App app)
	{
		CoreContext.UpgradePrice price = new CoreContext.UpgradePrice();
		price.sumSoftPrice = app.coreCtx.player.soft;
		foreach (CurrencyRef curRef in Reference.GetList<CurrencyRef>()) {
			price.AddCurrency(curRef, app.coreCtx.player.GetCurrency(curRef.id));
		}
		
		for (int i = ((int)item.upgrade) + 1; i <= app.coreCtx.upgradeRefs.Count; i++)
		{
			CoreContext.UpgradePrice upgradePrice = app.coreCtx.GetUpgradePrice(((int)item.upgrade), i, item.GetReference().rarity);
			if (price < upgradePrice)
			{
				return i - 1;
			}
		}
		
		return app.coreCtx.upgradeRefs.Count;
	}
}
