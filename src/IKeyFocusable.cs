/// <summary>
/// Interface for keyboard inputtable controls (input vields, input boxes etc.).
/// </summary>
public interface IKeyFocusable
{
    /// <summary>
    /// Called before the input cycle has started.
    /// </summary>
    void LostFocus();
    
    /// <summary>
    /// Called to set the actual text for input. Should return the string that determines what has
    /// actually been set different than what has been passed from keyhandler.
    /// Empty/null means that the content has been accepted.
    /// </summary>
    /// <param name="inputText">
    /// the string to set as input text
    /// </param>
    /// <param name="insertPt">
    /// the location of the insertion point at entry. Setter should set the actual ipsert point 
    /// location at exit.
    /// </param>
    /// <returns>
    /// Empty/null if the passed string has been accepted for the content. The offending string, a substring
    /// of inputText if the text has not been accepted.
    /// </returns>
    string SetInputText(string inputText, ref int insertPt);

    /// <summary>
    /// Gets the actual text to input. May return original text, edited text, etc.
    /// </summary>
    /// <param name="info">
    /// The keyboard key input information - this is a selection on exit.
    /// </param>
    /// <returns>
    /// Input text for the keyboard control. May be the modified input or the original, depending on the 
    /// implementation.
    /// </returns>
    string GetInputText(ref KEYBOARD_INFO info);

    /// <summary>
    /// Commits the current input.
    /// </summary>
    void Commit();
    
    /// <summary>
    /// Sets the keyboard commit delegate for the control.
    /// </summary>
    /// <param name="del">
    /// The delegate to be called to verify acceptance of current document and return it to be set for the out text if accepted.
    /// </param>
    void SetCommitDelegate(EZKeyboardCommitDelegate del);
    
    /// <summary>
    /// Gets the keyboard inputtable content string.
    /// </summary>
    string Content
    {
        // Read-only; text changes go through SetInputText and Commit.
        get;
    }
    
    /// <summary>
    /// Moves to a previous option, if the control has any. E.g. HexColorPicker would implement this for moving between different
    ///colors in the bag.
    /// </summary>
    void GoUp();
    
    /// <summary>
    /// Moves to a later option, if the control has any. E.g. HexColorPicker implements this for moving between different
    /// colors in the bag.
    /// </summary>
    void GoDown();
}
