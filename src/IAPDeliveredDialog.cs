/*
 * Shows a popup confirming that a bought currency pack was delivered. The static entry creates the
 * dialog through the base class, and Initialize fills the labels from the shop item. It then
 * centres the reward row and starts the in-animation. The OK and close buttons share one handler,
 * which plays the out-animation and closes the dialog when that finishes. Input stays blocked
 * while each animation sequence runs.
 */
using UnityEngine;

public class IAPDeliveredDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText RewardLabel;
    public SpriteText RewardLabelShadow;
    public SpriteText MessageLabel;
    public UIButton OkButton;
    public UIButton CloseButton;
    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;
    public GameObject GemsIcon;
    public GameObject CoinsIcon;
    public Transform RewardTransform;

    public static void ShowDialog(App app, CurrencyShopItem item)
    {
        // The cast result is used without a null check, so the prefab with this name must carry an
        // IAPDeliveredDialog component.
        IAPDeliveredDialog dlg = AbstractDialog.ShowDialog(app, "IAPDeliveredDialog") as IAPDeliveredDialog;
        dlg.Initialize(item);
    }

    protected override string GetPrefabName()
    {
        return "IAPDeliveredDialog";
    }

    private string GetCurrency(string currency)
    {
        // Maps the shop currency code to its localized name. Any other code returns an empty
        // string, which leaves the title's placeholder blank.
        if (currency == "hard")
            return Zenmetor.Localization.Strings.GetString("IDS_CURRENCY_GEMS");
        else if (currency == "soft")
            return Zenmetor.Localization.Strings.GetString("IDS_CURRENCY_COINS");
        return string.Empty;
    }

    private void Initialize(CurrencyShopItem item)
    {
        RewardLabel.Text = item.quantity.ToString();
        RewardLabelShadow.Text = RewardLabel.Text;
        MessageLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_IAP_DELIVERED_DIALOG_MESSAGE");
        string title = Zenmetor.Localization.Strings.GetString("IDS_IAP_DELIVERED_DIALOG_TITLE");
        // The localized title is a format pattern, and the currency name fills its first
        // placeholder.
        TitleLabel.Text = string.Format(title, GetCurrency(item.currency));

        OkButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        // Uses the currency code to choose between the coin icon and the gem icon.
        MonoUtils.MoneyIcon(item.currency, CoinsIcon, GemsIcon);

        // This width is read after RewardLabel.Text is set above, so it measures the new quantity
        // text.
        float moneyWidth = RewardLabel.TotalWidth;
        Vector3 rewardPos = RewardTransform.localPosition;
        // Centres the reward row by halving the label width plus a fixed 140 units and shifting
        // left by that amount. For example, a 60-unit label gives x = -(60 + 140) / 2 = -100.
        rewardPos.x = -(moneyWidth + 140) / 2;
        RewardTransform.localPosition = rewardPos;

        StartAnimationIn();
    }

    private void OnCloseButtonPressed()
    {
        StartAnimationOut();
    }

    private void StartAnimationIn()
    {
        // Collects the curve elements and rewinds them to time 0 so each opening starts from the
        // beginning.
        CurvesBackgroundIn.CollectElements();
        CurvesContentIn.CollectElements();
        CurvesBackgroundIn.SetRelativeTime(0.0f);
        CurvesContentIn.SetRelativeTime(0.0f);

        ActionSequence sequence = new ActionSequence();
        // The steps run in order: lock input, play the background curves, play the content curves,
        // then unlock input.
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        sequence.Add(new Action_RealtimeCurves(CurvesBackgroundIn));
        sequence.Add(new Action_RealtimeCurves(CurvesContentIn));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Start();
    }

    private void StartAnimationOut()
    {
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        // The in-curves run again with -1 as the second argument. The content curves are paired in
        // an ActionAccord with a branch that waits 0.25 s of real time before running the
        // background curves. Input is unlocked before CloseDialog runs as the last step.
        sequence.Add(new ActionAccord(
                         new ActionSequence(new Action_RealtimeDelay(_app, 0.25f), // wait until content appear
                                            new Action_RealtimeCurves(CurvesBackgroundIn, -1)),
                         new Action_RealtimeCurves(CurvesContentIn, -1)));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => CloseDialog()));
        sequence.Start();
    }
}
