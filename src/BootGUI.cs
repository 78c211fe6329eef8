/*
 * Shows the boot screen: a loading label and one dialog that is reused for the connection-error,
 * forced-update and available-update prompts. Each Switch method hides one of these elements,
 * shows the other, picks which of the three buttons are visible and stores the actions to run. A
 * button press hides the dialog and then invokes the stored action. Texts come from a
 * LocalizationManager created in Awake, so the Switch methods rely on Awake having run first.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class BootGUI : MonoBehaviour
{
    public GameObject Dlg;
    public SpriteText DlgCaption;
    public SpriteText DlgMessage;
    public UIButton DlgBtnLeft;
    public UIButton DlgBtnRight;
    public UIButton DlgBtnMiddle;
    public SpriteText LoadingLabel;
    
    /// <summary>
    /// A handler stays set until a later Switch call replaces it. The middle handler is shared by
    /// the connection-error and forced-update dialogs.
    /// </summary>
    private Action DlgBtnLeftHandler = null;
    private Action DlgBtnRightHandler = null;
    private Action DlgBtnMiddleHandler = null;    
    
    private LocalizationManager bootLocalizer = null;
    
    public void Awake()
    {
        bootLocalizer = new LocalizationManager();
        // Strings are read from Resources under BootGUI/Localization and always loaded as zh-Hans,
        // whatever the device language.
        bootLocalizer.StreamGetter = new Zenmetor.Localization.StreamGetters.ResourcesStreamGetter() { BaseDir = "BootGUI/Localization" };
        bootLocalizer.Load("zh-Hans");
        
        DlgCaption.Text = bootLocalizer.GetString("ProjectName");
        LoadingLabel.Text = bootLocalizer.GetString("Loading");
        LoadingLabel.GetComponentInChildren<SimpleSprite>().SetUVs(new Rect(0, 0, 1, 1));
        
        // Handlers are added with +=, so each run of Awake adds one more subscription to the
        // ButtonProcessor events.
        DlgBtnLeft.GetComponent<ButtonProcessor>().OnButtonPressed += HandleBtnLeft;
        DlgBtnRight.GetComponent<ButtonProcessor>().OnButtonPressed += HandleBtnRight;
        DlgBtnMiddle.GetComponent<ButtonProcessor>().OnButtonPressed += HandleBtnMiddle;
        
        // The screen starts with the dialog hidden and only the loading label visible.
        SwitchToLoadingLabel();
    }
    
    private void HandleBtnLeft()
    {
        // The dialog is hidden before the action runs, so an action that opens another dialog is
        // not undone by this hide.
        HideDialog();
        LangUtils.InvokeEvent(DlgBtnLeftHandler);
    }
    
    private void HandleBtnRight()
    {
        HideDialog();
        LangUtils.InvokeEvent(DlgBtnRightHandler);
    }
    
    private void HandleBtnMiddle()
    {
        HideDialog();
        LangUtils.InvokeEvent(DlgBtnMiddleHandler);
    }
    
    public void SwitchToLoadingLabel()
    {
        HideDialog();
        ShowLoadingLabel();
    }

    public void SwitchToConnectionErrorDialog(Action onAccepted)
    {
        HideLoadingLabel();
        ShowDialog();
        DlgBtnMiddleHandler = onAccepted;
        DlgBtnLeft.gameObject.SetActiveRecursively(false);
        DlgBtnRight.gameObject.SetActiveRecursively(false);
        DlgBtnMiddle.gameObject.SetActiveRecursively(true);
        DlgBtnMiddle.Text = bootLocalizer.GetString("Retry");
        // The message is the connection-error text only when the device reports no reachability.
        // With any connection, the dialog shows just the caption and the Retry button.
        NetworkReachability networkReachability = Application.internetReachability;
        if (networkReachability == NetworkReachability.NotReachable)
        {
            DlgMessage.Text = bootLocalizer.GetString("InternetConnectionError");
        }
        else
        {
            DlgMessage.Text = string.Empty;
        }
    }

    private void onOKClick(string info)
    {
        // Convert.ToInt32 returns 0 for null and throws on text that is not a number. Only -1
        // reloads the Boot level.
        int index = Convert.ToInt32(info);
        if (index == -1)
        {
            Application.LoadLevel("Boot");
        }
    }

    public void SwitchToForcedUpdateDialog(Action onAccepted)
    {
        HideLoadingLabel();
        ShowDialog();
        DlgBtnMiddleHandler = onAccepted;
        DlgBtnLeft.gameObject.SetActiveRecursively(false);
        DlgBtnRight.gameObject.SetActiveRecursively(false);
        DlgBtnMiddle.gameObject.SetActiveRecursively(true);
        DlgBtnMiddle.Text = bootLocalizer.GetString("Ok");
        DlgMessage.Text = bootLocalizer.GetString("ForcedUpdate");
    }

    public void SwitchToAvailableUpdateDialog(Action onAgreed, Action onRejected)
    {
        HideLoadingLabel();
        ShowDialog();
        // Left is the agree action and right the reject action. Their button texts are not set
        // here, unlike the Retry and Ok texts on the middle button.
        DlgBtnLeftHandler = onAgreed;
        DlgBtnRightHandler = onRejected;
        DlgBtnLeft.gameObject.SetActiveRecursively(true);
        DlgBtnRight.gameObject.SetActiveRecursively(true);
        DlgBtnMiddle.gameObject.SetActiveRecursively(false);
        DlgMessage.Text = bootLocalizer.GetString("AvailableUpdate");
    }

    public void HideDialog()
    {
        Dlg.SetActiveRecursively(false);
    }

    private void ShowDialog()
    {
        Dlg.SetActiveRecursively(true);
    }

    public void ShowLoadingLabel()
    {
        LoadingLabel.gameObject.SetActiveRecursively(true);
    }

    private void HideLoadingLabel()
    {
        LoadingLabel.gameObject.SetActiveRecursively(false);
    }

    public void SetLoadingLabelText(string text)
    {
        LoadingLabel.Text = text;
    }

    /// <summary>
    /// Turns off this GameObject and all its children, hiding both the dialog and the loading label
    /// at once.
    /// </summary>
    public void Deactivate()
    {
        gameObject.SetActiveRecursively(false);
    }
}
