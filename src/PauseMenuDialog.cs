/*
 * Pause menu shown inside a dungeon, built on the button-list base dialog. ShowDialog stores the
 * dungeon context, sets the sound label and picks which tutorial blocker set is active.
 * OnButtonPressed toggles sound in place, asks for confirmation before retreating, and closes the
 * menu for the other buttons.
 */
using UnityEngine;


public class PauseMenuDialog : AbstractClosableButtonsDialog 
{
    public static Color disabledColour = new Color(-0.2f, -0.2f, -0.2f, 0);
    private DungeonContext _dungeonContext;

    public GameObject tutorialBlockers;
    public GameObject tutorialBlockersTransparent;

    protected override string GetPrefabName()
    {
        return "PauseMenu_copy";
    }

    public static PauseMenuDialog ShowDialog(DungeonContext dngCtx)
    {
        App app = dngCtx.app;
        PauseMenuDialog pauseMenuDlg = ShowDialog(app, "PauseMenu_copy") as PauseMenuDialog;
        pauseMenuDlg._dungeonContext = dngCtx;
        pauseMenuDlg.SetSoundLabel();

        // When App is initialized, the transparent blockers show during the tutorial and retreat
        // is disabled. Otherwise the plain blockers show during the tutorial instead. At most one
        // set is active at a time.
        if (App.IsInitialized())
        {
            pauseMenuDlg.tutorialBlockers.SetActiveRecursively(false);
            pauseMenuDlg.tutorialBlockersTransparent.SetActiveRecursively(app.coreCtx.isTutorial);

            if (app.coreCtx.isTutorial) {
                DialogButton button = pauseMenuDlg.GetButton("retreat");
                button.buttonProcessor.SetDisabled();
            }
        }
        else
        {
            pauseMenuDlg.tutorialBlockersTransparent.SetActiveRecursively(false);
            pauseMenuDlg.tutorialBlockers.SetActiveRecursively(app.coreCtx.isTutorial);
        }
        return pauseMenuDlg;
    }


    private void SetSoundLabel()
    {
        DialogButton button =  GetButton("sound");
        button.buttonTitle = _dungeonContext.app.isSoundsEnabled ? Zenmetor.Localization.Strings.GetString("Sound ON") : Zenmetor.Localization.Strings.GetString("Sound OFF");
    }

    protected override void OnButtonPressed(string buttonID)
    {
        if (buttonID == "sound")
        {
            // Flips the global sound flag, refreshes the label and marks core data for saving. The
            // menu stays open.
            _dungeonContext.app.isSoundsEnabled = !_dungeonContext.app.isSoundsEnabled;
            SetSoundLabel();
            _dungeonContext.app.saveFlags.Set(SaveManager.SaveType.Core);
        }
        else if (buttonID == "restart" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            CloseDialog();
        }
        else if (buttonID == "resume" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            CloseDialog();
        }
        else if (buttonID == "retreat" && !_dungeonContext.app.coreCtx.isTutorial)
        {
            // Opens a stay or leave confirmation, and the pause menu stays open until that dialog
            // reports a button.
            StandardDialog.ShowStayLeaveDialog(_dungeonContext.app).ButtonPressed += Handle_ConfirmDialogButtonTap;
        }
        else
        {
            CloseDialog();
        }
    }

    private void Handle_ConfirmDialogButtonTap(string buttonID)
    {
        // Only "leave" triggers a retreat, but any answer closes the pause menu.
        if(buttonID == "leave"){
            _dungeonContext.Retreat();
        }
        CloseDialog();
    }
}
