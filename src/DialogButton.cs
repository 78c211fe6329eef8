/*
 * Relays a press from the ButtonProcessor on the same object to listeners, tagged with buttonID,
 * and exposes the text of the first SpriteText found among its children as the title.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(ButtonProcessor))]
public class DialogButton : MonoBehaviour
{
	public string buttonID = string.Empty;
	public Action buttonHandler;

	public event System.Action<string> ButtonPressed;

	/// <summary>
	/// Without a title sprite, reads return an empty string and writes are dropped.
	/// </summary>
	public string buttonTitle
	{
		get
		{
			if(_titleSprite != null)
			{
				return _titleSprite.Text;
			}
			return string.Empty;
		}
		set
		{
			if(_titleSprite != null)
			{
				_titleSprite.Text = value;
			}
		}
	}

	public ButtonProcessor buttonProcessor
	{
		get
		{
			return _uiButton;
		}
	}

	SpriteText _titleSprite;
	ButtonProcessor _uiButton;

	void Awake()
	{
		_titleSprite = gameObject.GetComponentInChildren<SpriteText>();
		if (_titleSprite == null)
		{
		}
		_uiButton = GetComponent<ButtonProcessor>();
		_uiButton.OnButtonPressed += UsualButtonPress;
	}

	/// <summary>
	/// ButtonPressed subscribers receive the ID first; buttonHandler, when set, runs after them.
	/// </summary>
	void UsualButtonPress()
	{
		LangUtils.InvokeEvent(ButtonPressed, buttonID);
		if(buttonHandler != null)
		{
			LangUtils.InvokeEvent(buttonHandler);
		}
	}
}
