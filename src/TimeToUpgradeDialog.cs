/*
 * Prompts the player to upgrade after a run of losses. The static ShowDialog decides whether to
 * show, based on the loss streak and a configured step size, and stores the last shown step on the
 * player with a core save flag. Initialize fills the title and message with shadow copies, labels
 * the main button by the kind of context and starts the entry animation. Both exit paths block
 * input while the curves run backwards and then close the dialog; the only exception is the map
 * path, which switches screens at once.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class TimeToUpgradeDialog : AbstractDialog
{
    public SpriteText TitleLabel;
    public SpriteText TitleLabelShadow;

    public SpriteText MessageLabel;
    public SpriteText MessageLabelShadow;

    public UIButton InventoryButton;
    public UIButton CloseButton;

    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;

    private Context _ctx;

    public static void ShowDialog(App app, Context ctx)
    {
        if (app.coreCtx.isTutorial)
        { return; }

        // The configured number of losses per prompt; zero or less turns the prompt off.
        int analyticsInt = app.conf.player.loseAmountInRowToShowTimeToUpgradeDialog;

        if (analyticsInt <= 0)
        { return; }

        if (app.coreCtx.analytics.winAmountInRow > 0)
        {
            // Any win streak resets the stored step, so the next run of losses can trigger the
            // prompt again from the start.
            app.coreCtx.player.lastTimeToUpgradeDialogShownIndex = 0;
            app.saveFlags.Set(SaveManager.SaveType.Core);
        }

        // With a step of 3 and 7 losses in a row, limitIndex is 2. The dialog shows when the
        // stored index is below that, so it appears once at 3 losses, once at 6, and so on.
        int limitIndex = app.coreCtx.analytics.loseAmountInRow / analyticsInt;

        if (app.coreCtx.player.lastTimeToUpgradeDialogShownIndex < limitIndex)
        {
            app.coreCtx.player.lastTimeToUpgradeDialogShownIndex = limitIndex;
            app.saveFlags.Set(SaveManager.SaveType.Core);

            TimeToUpgradeDialog dialog = AbstractDialog.ShowDialog(app, "TimeToUpgradeDialog") as TimeToUpgradeDialog;
            dialog.Initialize(ctx);
        }
    }

    protected override string GetPrefabName()
    {
        return "TimeToUpgradeDialog";
    }

    private void Initialize(Context ctx)
    {
        _ctx = ctx;
        MessageLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_DIALOG_MESSAGE");
        TitleLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_DIALOG_TITLE");

        // The shadow labels copy the localized text so they always match it.
        MessageLabelShadow.Text = MessageLabel.Text;
        TitleLabelShadow.Text = TitleLabel.Text;
        
        // On the map the main button leads to the inventory; in any other context it works as OK.
        if (_ctx is MapContext)
        {
            InventoryButton.Text = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_DIALOG_INVENTORY");
        }
        else
        {
            InventoryButton.Text = Zenmetor.Localization.Strings.GetString("IDS_TIME_TO_UPGRADE_DIALOG_OK");
        }

        InventoryButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnInventoryButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        StartAnimationIn();
    }

    private void OnInventoryButtonPressed()
    {
        if (_ctx is MapContext)
        {
            UIContextStartUpProfile startUp = new UIContextStartUpProfile();
            startUp.screenNameToStart = "Inventory";

            // The map path switches to the Inventory screen and closes the dialog without the exit
            // animation.
            _app.SwitchToUIScreenFromMap(startUp);

            CloseDialog();
        }
        else
        {
            StartAnimationOut();
        }
    }

    private void OnCloseButtonPressed()
    {
        StartAnimationOut();
    }

    private void StartAnimationIn()
    {
        CurvesBackgroundIn.CollectElements();
        CurvesContentIn.CollectElements();

        // Resetting to time 0 after collecting the elements makes the entry start from the curves'
        // first state.
        CurvesBackgroundIn.SetRelativeTime(0f);
        CurvesContentIn.SetRelativeTime(0f);

        var animation = new ActionSequence();
        // Steps run in order: input is blocked, the background curve plays, then the content
        // curve, and input is unblocked at the end.
        animation.Add(
                new Action_CallCompleteOnTerminate(() =>
                {
                    UIManager.instance.blockInput = true;
                })
            );

        animation.Add(new Action_RealtimeCurves(CurvesBackgroundIn));
        animation.Add(new Action_RealtimeCurves(CurvesContentIn));
        animation.Add(
                new Action_CallCompleteOnTerminate(() =>
                {
                    UIManager.instance.blockInput = false;
                })
            );

        animation.Start();
    }

    private void StartAnimationOut()
    {
        var actionSequence = new ActionSequence();
        actionSequence.Add(
                new Action_CallCompleteOnTerminate(() =>
                {
                    UIManager.instance.blockInput = true;
                })
            ); 

        // The background's reverse play waits inside its own sequence behind a 0.25-second
        // real-time delay; it is grouped in the ActionAccord with the content's reverse play.
        actionSequence.Add(
                new ActionAccord
                    (
                        new ActionSequence(
                            new Action_RealtimeDelay(_app, 0.25f),
                            new Action_RealtimeCurves(CurvesBackgroundIn, -1)
                        ),
                        new Action_RealtimeCurves(CurvesContentIn, -1)
                    )
            );

        actionSequence.Add(
                new Action_CallCompleteOnTerminate(() =>
                {
                    UIManager.instance.blockInput = false;
                })
            );

        // The dialog closes only after input is unblocked, the final step of the sequence.
        actionSequence.Add(
                new Action_CallCompleteOnTerminate(() =>
                {
                    CloseDialog();
                })
            );

        actionSequence.Start();
    }
}
