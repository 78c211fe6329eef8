/*
 * Describes one dialog button: its ID, title, colour and size are fixed at construction, while the
 * optional press handler stays assignable.
 */
using System;

public struct DialogButtonData
{
	public readonly string buttonID;
	public readonly string buttonTitle;
	public readonly CustomButton.Colour buttonColour;
	public readonly CustomButton.Size buttonSize;
	public Action buttonHandler;

	public DialogButtonData(string id, string localizedTitle, CustomButton.Colour colour, CustomButton.Size size)
	{
		buttonID = id;
		buttonTitle = localizedTitle;
		buttonColour = colour;
		buttonSize = size;
		buttonHandler = null;
	}

	/// <summary>
	/// Both shorter constructors default to a green, small button; only the three-argument one
	/// stores a handler, and the others leave it null.
	/// </summary>
	public DialogButtonData(string id, string title)
	{
		buttonID = id;
		buttonTitle = title;
		buttonColour = CustomButton.Colour.GREEN;
		buttonSize = CustomButton.Size.small;
		buttonHandler = null;
	}

	public DialogButtonData(string id, string title, Action buttonHandler)
	{
		buttonID = id;
		buttonTitle = title;
		buttonColour = CustomButton.Colour.GREEN;
		buttonSize = CustomButton.Size.small;
		this.buttonHandler = buttonHandler;
	}
}
