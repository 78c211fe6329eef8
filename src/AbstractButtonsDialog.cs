/*
 * Base for dialogs with a fixed list of DialogButton. Initialize copies ids, titles and handlers
 * in by position. Start wires every button to OnButtonPressed, which raises ButtonPressed with the
 * id and closes the dialog.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class AbstractButtonsDialog : AbstractDialog
{
	public List<DialogButton> buttons = new List<DialogButton>();
    public Action<string> ButtonPressed;


    protected AbstractButtonsDialog()
	{
	}

    /// <summary>
    /// Linear search that returns the first button with a matching id, or null.
    /// </summary>
    protected DialogButton GetButton(string id)
    {
        foreach (var button in buttons)
        {
            if (button.buttonID == id)
                return button;
        }
        return null;
    }

	void Start()
    {
		// Subscriptions are made once, so buttons added to the list after Start are not wired.
		foreach (var button in buttons)
        {
			button.ButtonPressed += OnButtonPressed;
		}

	}

	public void Initialize(List<DialogButtonData> buttonsData)
	{
		// A count mismatch silently leaves every button unchanged.
		if (buttonsData.Count != buttons.Count)
			return;

		int index = 0;
		foreach (var buttonData in buttonsData)
		{
			buttons[index].buttonID = buttonData.buttonID;
			buttons[index].buttonTitle = buttonData.buttonTitle;			
			buttons[index].buttonHandler = buttonData.buttonHandler;
			index++;
		}
	}

    protected virtual void OnButtonPressed(string buttonID)
    {
        LangUtils.InvokeEvent(ButtonPressed, buttonID);
        CloseDialog();
    }
}
