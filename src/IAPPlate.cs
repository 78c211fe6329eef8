/*
 * A single purchase tile in the currency dialog. It shows a bound CurrencyShopItem's picture,
 * quantity and sale ribbon, dims itself under a spinning overlay while unavailable, and raises
 * BuyPressed with its item when its button is pressed. The dialog binds an item with
 * SetCurrencyItem, fills the tile with RefreshContent and blanks it with ResetContent.
 */
using UnityEngine;
using System;
using fsStrings = Zenmetor.Localization.Strings;

public class IAPPlate : MonoBehaviour {

    public static float rotationSpeed = 6.0f;

    public event Action<CurrencyShopItem> BuyPressed;

    public SpriteText quantityLabel;

    public SpriteText priceLabel;

    public SpriteText discountLabel;

    public Transform discountRibbon;

	public Transform pictureOffset;

    public ButtonProcessor buyButton;

    public GameObject overlay;

    public Transform loading;

    private bool _available = false;
    /// <summary>
    /// The setter acts only on a change. Unavailable shows the overlay and spins the loader;
    /// available hides the overlay and stops the spin. The value starts false, so setting false
    /// first does nothing.
    /// </summary>
    public bool available 
    {
        get 
        {
            return _available;
        }
        set 
        {
            if (value != _available)
            {
                _available = value;
                _rotateLoader = !_available;
                overlay.SetActiveRecursively(!_available);
            }
        }
    }

    private CurrencyShopItem _currenItem;

    public SimpleSprite iapPictureSprite;

    private GameObject _iapPicture;

    private bool _rotateLoader = true;

    /// <summary>
    /// Clears the text and hides the ribbon by scaling it to zero. RefreshContent must follow for
    /// the new item to be shown.
    /// </summary>
    public void SetCurrencyItem(CurrencyShopItem item)
    {
        if (_currenItem != null)
        {
            GameObject.Destroy(_iapPicture);
            _iapPicture = null;
        }

        _currenItem = item;

        quantityLabel.Text = string.Empty;

        priceLabel.Text = string.Empty;

        discountRibbon.localScale = Vector3.zero;
    }

    void Update()
    {
        if (_rotateLoader)
        {
            // Uses the dialog's shared speed. The angle is added per frame, so the loader keeps
            // spinning while time is paused.
            loading.RotateAroundLocal(new Vector3(0.0f, 0.0f, -1.0f), IAPDIalog.rotationSpeed);
        }
    }

    public void RefreshContent()
    {
        //All this code require that IAP is in texture format

        if (_iapPicture != null)
        {
            GameObject.Destroy(_iapPicture);
        }

        // The picture is loaded from the IAPs folder by the item's prefab name and stretched over
        // a 350 by 350 sprite.
        Texture2D plateTexture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "IAPs/" + _currenItem.prefab);

        iapPictureSprite.width = 350.0f;
        iapPictureSprite.height = 350.0f;
        iapPictureSprite.SetTexture(plateTexture);
        iapPictureSprite.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1));

        quantityLabel.Text = _currenItem.quantity + " " + (_currenItem.currency == "hard" ? fsStrings.GetString("Gems") : fsStrings.GetString("Coins"));
		
        // For this product id the quantity text is fixed at 18, whatever quantity is configured.
        if ( _currenItem.productId.Equals("com.zenmetor.epicheroes.medium_hard_pack")) 
        {
            quantityLabel.Text = "18 " + (_currenItem.currency == "hard" ? fsStrings.GetString("Gems") : fsStrings.GetString("Coins"));
        }

        priceLabel.Text = string.Empty;

        // The ribbon is shown only when defaultIsOnSale has a value and that value is true.
        if (_currenItem.defaultIsOnSale.HasValue && _currenItem.defaultIsOnSale.Value)
        {
            discountRibbon.localScale = Vector3.one;
            discountLabel.Text = string.Empty;
        }
        else
        {
            discountRibbon.localScale = Vector3.zero;
        }
    }

    public void ResetContent()
    {
        if (_iapPicture != null)
        {
            GameObject.Destroy(_iapPicture);
        }

        quantityLabel.Text = string.Empty;

        priceLabel.Text = string.Empty;

        discountRibbon.localScale = Vector3.zero;
    }

    private void BuyButtonPressed()
    {
        // Raises the event with whatever item is currently bound, including null before any
        // binding.
        LangUtils.InvokeEvent(BuyPressed, _currenItem);
    }


    void Awake()
    {
        buyButton.OnButtonPressed += BuyButtonPressed;
    }
}
