using UnityEngine;

/// <summary>
/// Settings for the on-screen keyboard
/// </summary>
public struct KEYBOARD_INFO
{
	/// <summary>
	/// As a struct, assigning it copies the settings, so edits to a copy don't propagate.
	/// </summary>
	public TouchScreenKeyboardType type;
	public bool autoCorrect;
	public bool multiline;
	public bool secure;
	public bool alert;
	public bool hideInput;
	public int insert;
}
