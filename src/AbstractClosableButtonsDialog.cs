/*
 * Adds a close button, wired in Awake, that closes the dialog and then raises
 * OnCloseButtonPressed.
 */
using System;

public abstract class AbstractClosableButtonsDialog : AbstractButtonsDialog
{
    public ButtonProcessor closeButton;

    public Action OnCloseButtonPressed;

    protected AbstractClosableButtonsDialog()
    {
    }

    protected virtual void Awake()
    {
        closeButton.OnButtonPressed += Handle_CloseButton;
    }

    protected virtual void Handle_CloseButton()
    {
        CloseDialog();
        LangUtils.InvokeEvent(OnCloseButtonPressed);
    }
}
