/*
 * Shows one shop item in a panel that rolls in and out, with a buy button. SetItem fills the
 * picture, rarity colour, name, description and price widgets from a MetaItem. Show and Hide play
 * rollAnimationCurve forward or backward; _hidden records the target state and _moving blocks new
 * rolls until Handle_AnimationFinished clears it. Awake creates buyButton and subscribes to the
 * curve's finish, so it must run before Show or Hide. A tap on buy raises FeaturedItemBought with
 * the current item, and a finished Hide raises HidingFinished.
 */
using System;
using UnityEngine;

public class FeaturedItemGui : MonoBehaviour
{
    public UIAnimationCurves rollAnimationCurve;
    public SimpleSprite itemSprite;
    public PackedSprite itemBackgroundSprite;
    public ItemDescriptionLabel descriptionLabel;
    public SpriteText nameText;

    public GameObject discountBackground;
    public GameObject regularBackground;

    public SpriteText regularPriceText;
    public SpriteText oldPriceText;

    public GameObject regularHCicon;
    public GameObject regularSCicon;

    public GameObject oldHCicon;
    public GameObject oldSCicon;

    private MetaItem _currentItem;

    private bool _hidden = true;
    private bool _moving;

    public Transform buyPlaceholder;
    private CustomButton buyButton;

    public event Action HidingFinished;
    public event Action<MetaItem> FeaturedItemBought;

    public void SetItem(MetaItem metaItem)
    {
        // Null items and items without the INSHOP state are ignored, and the panel keeps showing
        // whatever it showed before.
        if (metaItem == null || !metaItem.state.Has(MetaItem.State.INSHOP))
        {
            return;
        }

        if (_currentItem != null)
        {
            // The previous item's texture is handed back to the cache before the new one is
            // fetched under the same "Items/" path scheme.
            Texture2DCache.ReleaseTexture("Items/" + _currentItem.itemRef.texture);
        }

        _currentItem = metaItem;

        if (App.IsInitialized())
        {
            // The rarity enum value indexes the configured colour array, so the array needs an
            // entry for every rarity value used. Without an initialized App, magenta is used
            // instead.
            itemBackgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int)metaItem.itemRef.rarity];
        }
        else
        {
            itemBackgroundSprite.Color = Color.magenta;
        }

        var path = "Items/" + metaItem.itemRef.texture;
        itemSprite.SetTexture(Texture2DCache.GetTexture(path));
        itemSprite.SetUVs(new Rect(0, 0, 1, 1));

        nameText.Text = metaItem.itemProperties.GetFullItemNameLocalized(false);
        descriptionLabel.SetItem(metaItem.itemProperties); 
        
        // On sale, both the old and the new price rows are shown. Each row's icon is picked by
        // comparing the currency string, so a currency other than "hard" or "soft" shows no icon.
        if (metaItem.shopItem.OnSale())
        {
            UnityUtils.SetVisible(regularBackground, false);
            UnityUtils.SetVisible(discountBackground, true);

            oldPriceText.Text = metaItem.shopItem.oldPrice.ToString();
            regularPriceText.Text = metaItem.shopItem.price.ToString();

            UnityUtils.SetVisible(regularHCicon.gameObject, metaItem.shopItem.currency == "hard");
            UnityUtils.SetVisible(regularSCicon.gameObject, metaItem.shopItem.currency == "soft");

            UnityUtils.SetVisible(oldHCicon.gameObject, metaItem.shopItem.currency == "hard");
            UnityUtils.SetVisible(oldSCicon.gameObject, metaItem.shopItem.currency == "soft");
        }
        else
        {
            // Only the regular row is updated here; the old-price icons keep whatever visibility
            // an earlier sale item gave them, hidden under the discount background.
            UnityUtils.SetVisible(discountBackground, false);
            UnityUtils.SetVisible(regularBackground, true);

            regularPriceText.Text = metaItem.shopItem.price.ToString();
            UnityUtils.SetVisible(regularHCicon.gameObject, metaItem.shopItem.currency == "hard");
            UnityUtils.SetVisible(regularSCicon.gameObject, metaItem.shopItem.currency == "soft");
        }
    }

    public void SetItem(MetaItem metaItem, MetaItem compareItem)
    {
        SetItem(metaItem);

        // The comparison description replaces the plain one that SetItem has just set.
        if (compareItem != null)
        {
            descriptionLabel.SetItem(metaItem.itemProperties, compareItem.itemProperties);
        }
    }

    public void Hide()
    {
        // Hide is ignored while the panel is already hidden or while any roll is running, so a
        // Hide during the Show animation does nothing.
        if (_hidden || _moving)
        {
            return;
        }

        _moving = true;
        _hidden = true;
        buyButton.button.SetDisabled();
        // The button is disabled first, so it cannot be tapped while the panel rolls out. A speed
        // of -1 plays the curve backwards.
        rollAnimationCurve.Play(-1);
    }

    public void HideInstantly()
    {
        if (_hidden)
        {
            return;
        }

        // _moving is not set here, so when the curve finishes, Handle_AnimationFinished does not
        // raise HidingFinished for this hide.
        _hidden = true;
        buyButton.button.SetDisabled();
        rollAnimationCurve.Play(-1);
        rollAnimationCurve.SetRelativeTime(1);
    }

    private void Handle_AnimationFinished()
    {
        // Only a hide started by Hide raises HidingFinished. The end of a Show just clears
        // _moving.
        if (_hidden && _moving)
        {
            _moving = false;
            LangUtils.InvokeEvent(HidingFinished);
        }
        else
        {
            _moving = false;
        }
    }

    public void Show()
    {
        // Mirrors the guard in Hide: Show only works from the hidden state when no roll is
        // running.
        if (!_hidden || _moving)
        {
            return;
        }

        _hidden = false;
        _moving = true;
        buyButton.button.SetEnabled();
        rollAnimationCurve.Play(1);
    }

    private void Awake()
    {
        buyButton = CustomButton.CreateButton(CustomButton.Size.small, CustomButton.Colour.GREEN, Zenmetor.Localization.Strings.GetString("Buy"), "buy", true);
        buyButton.transform.parent = buyPlaceholder;
        buyButton.transform.localPosition = Vector3.zero;
        buyButton.OnButtonPressed += Handle_BuyButtonTap;

        rollAnimationCurve.OnFinish += Handle_AnimationFinished;
    }

    private void Handle_BuyButtonTap()
    {
        // Sends _currentItem, which is null until SetItem has accepted an item.
        LangUtils.InvokeEvent(FeaturedItemBought, _currentItem);
    }
}
