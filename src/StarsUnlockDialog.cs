/*
 * Lets the player pay to make up for missing stars. Initialize sets the price to the shortfall
 * times _starPrice, fills in the texts and wires both buttons. An unlock tap checks the purchase
 * in hard currency (true), flags a full save, raises OnUnlocked and closes the dialog.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class StarsUnlockDialog : AbstractDialog
{
    public SpriteText messageText;
    public SpriteText priceText;

    public UIButton unlockButton;
    public UIButton closeButton;

    private int _price;
    private const int _starPrice = 1;


    public event Action OnUnlocked;

    public static StarsUnlockDialog ShowDialog(App app, int starsHave, int starsRequired)
    {
        StarsUnlockDialog dialog = AbstractDialog.ShowDialog(app, "StarsUnlockDialog") as StarsUnlockDialog;
        dialog.Initialize(starsHave, starsRequired);
        return dialog;
    }


    // overrides

    protected override string GetPrefabName()
    {
        return "StarsUnlockDialog";
    }
    

    // methods

    private void Initialize(int starsHave, int starsRequired)
    {
        // Needing 10 stars with 7 gives (10 - 7) * 1 = 3.
        _price = (starsRequired - starsHave) * _starPrice;

        string message = Zenmetor.Localization.Strings.GetString("IDS_STARS_REQUIRED_DIALOG_MESSAGE");
        // The localized format string gets the required count as the first argument and the owned
        // count as the second.
        messageText.Text = String.Format(message, starsRequired, starsHave);
        priceText.Text = _price.ToString();

        unlockButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnUnlockButtonTap;
        closeButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonTap;
    }


    private void OnUnlockButtonTap()
    {
        // If the purchase check fails, the dialog stays open and OnUnlocked is not raised.
        if (StandardDialog.CanBuyDialog(_app, true, _price, "Stars Unlock"))
        {
            _app.saveFlags.Set(SaveManager.SaveType.All);

            LangUtils.InvokeEvent(this.OnUnlocked);
            CloseDialog();
        }
    }

    private void OnCloseButtonTap()
    {
        CloseDialog();
    }
}
