/*
 * Shows how much of one currency the player holds against an amount needed, and lets them buy a
 * pack when short. SetContent reads the needed amount from the given currency and the held amount
 * from the player, then sets the texture, rarity colour, counter, price and button state. A
 * successful buy runs SetContent again so the view shows the new balance. Both events report the
 * hard-currency price, or 0 for any other currency. Update drives the flash started after a buy.
 */
using System;
using UnityEngine;

public class CurrencyView : MonoBehaviour {
    /// <summary>
    /// Button tints are -0.2 per RGB channel when disabled and zero when enabled; text is grey when
    /// disabled and white when enabled.
    /// </summary>
    private static Color disabledColour = new Color(-0.2f, -0.2f, -0.2f, 0f);
    private static Color enabledColour = new Color(0f, 0f, 0f, 0f);
    private static Color enableTextColour = new Color(1f, 1f, 1f, 1f);
    private static Color disableTextColour = new Color(0.6f, 0.6f, 0.6f, 1f);

    public Transform blocker;
    public PackedSprite backgroundSprite;
    public SlicedSprite selectionSprite;
    public ButtonProcessor buyButton;
    public SpriteText buyButtonText;
    public SpriteText counterText;
    public SpriteText priceText;
    public PackedSprite cracksSprite;
    public SimpleSprite currencyImage;
    public UIAnimationCurves notEnoughAnimation;
    public UIAnimationCurves upgradeAnimation;
    public UIAnimationCurves upgradeRotation;
    public UnityEngine.GameObject priceBackground;
    private App _app;
    private bool _enough;
    private CurrencyRef _currencyRef;
    private PlayerData.Currency _currency;
    private int _needed;
    private TintColorFlash _flash = new TintColorFlash();
    public event Action<PlayerData.Currency, int> OnCurrencyPurchaseAttempt;
    public event Action<PlayerData.Currency, int> OnCurrencyPurchased;

    private void Awake()
    {
        // Subscribed once in Awake, so buyButton must already be assigned on the prefab.
        buyButton.OnButtonPressed += OnBuyButtonPressed;
    }

    public void SetContent(App app, PlayerData.Currency currency)
    {
        _app = app;
        _currencyRef = Reference.Find<CurrencyRef>(currency.refId);
        _currency = currency;
        // The needed amount is the currency's amount cast to int.
        _needed = (int) currency.amount;
        int num = _app.coreCtx.player.GetCurrency(_currencyRef.id);
        Texture2D image = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Currency/" + _currencyRef.texture);
        currencyImage.SetTexture(image);
        currencyImage.SetUVs(new Rect(0f, 0f, 1f, 1f));
        // Rarity colour comes from the shop config; magenta marks an App that isn't initialized.
        if (App.IsInitialized())
        {
            backgroundSprite.Color = App.Conf().shopConfig.rarityItemsColours[(int) _currencyRef.rarity];
        }
        else
        {
            backgroundSprite.Color = Color.magenta;
        }
        // Holding 3 of 5 shows "3/5", leaves the buy button active with the price, and colours the
        // counter and selection red while the pulse animation plays.
        _enough = num >= _needed;
        counterText.Text = num + "/" + _needed;
        if (_enough)
        {
            buyButton.renderer.material.SetColor("_TintColor", disabledColour);
            priceText.Color = disableTextColour;
            priceText.Text = "- - -";
            buyButtonText.Color = disableTextColour;
            buyButtonText.Text = Zenmetor.Localization.Strings.GetString("Complete");
            blocker.localPosition = new Vector3(blocker.localPosition.x, blocker.localPosition.y, -1f);
        }
        else
        {
            buyButton.renderer.material.SetColor("_TintColor", enabledColour);
            priceText.Color = enableTextColour;
            buyButtonText.Color = enableTextColour;
            // The localized "Buy x" text is followed by the pack multiplier.
            buyButtonText.Text = Zenmetor.Localization.Strings.GetString("Buy x") + _currencyRef.multiplier;
            blocker.localPosition = new Vector3(blocker.localPosition.x, blocker.localPosition.y, 1f);
            priceText.Text = _currencyRef.price.ToString();
        }
        if (_enough)
        {
            counterText.Color = Color.white;
            selectionSprite.Color = Color.white;
            UnityUtils.SetVisible(selectionSprite.gameObject, false);
            notEnoughAnimation.Stop();
        }
        else
        {
            counterText.Color = Color.red;
            selectionSprite.Color = Color.red;
            UnityUtils.SetVisible(selectionSprite.gameObject, true);
            notEnoughAnimation.Play();
        }
        UnityUtils.SetVisible(cracksSprite.gameObject, false);
    }

    public bool Enough()
    {
        return _enough;
    }

    private void OnBuyButtonPressed()
    {
        // Nothing happens once the player has enough.
        if (_enough)
        {
            return;
        }
        // Only a "hard" currency reports its price in the events; any other currency reports 0.
        bool flag = _currencyRef.currency == "hard";
        OnCurrencyPurchaseAttempt.InvokeEvent(_currency, flag ? _currencyRef.price : 0);
        // CanBuyDialog decides whether the purchase goes ahead; on success the pack's multiplier
        // is added, the core save is flagged, and the icon flashes.
        if (StandardDialog.CanBuyDialog(_app, flag, _currencyRef.price, string.Empty))
        {
            _app.coreCtx.player.AddCurrency(_currencyRef.multiplier, _currencyRef.id);
            _app.saveFlags.Set(SaveManager.SaveType.Core);
            _flash.Start(_app, currencyImage.gameObject);
            // Recomputes the view from the new balance; holding 3 of 5 with a multiplier of 2
            // becomes "5/5" and switches to Complete.
            SetContent(_app, _currency);
            OnCurrencyPurchased.InvokeEvent(_currency, flag ? _currencyRef.price : 0);
        }
    }

    private void Update()
    {
        _flash.Update();
    }

    private void OnDestroy()
    {
        // Clears subscribers so the destroyed view no longer holds them.
        OnCurrencyPurchased = null;
        OnCurrencyPurchaseAttempt = null;
        _app = null;
    }
}
